/*
 * Arguments passed to ExecuteStep, adding no members to RuntimeEventArgs.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ExecuteArgs : RuntimeEventArgs
  {
  }
}
