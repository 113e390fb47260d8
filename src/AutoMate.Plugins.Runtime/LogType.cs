/*
 * Log levels, numbered from zero: Verbose, Information, Warning, Error.
 */
namespace AutoMate.Plugins.Types
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum LogType
  {
    Verbose,
    Information,
    Warning,
    Error
  }
}
