/*
 * Two stop outcomes: Success is zero and Failure is one.
 */
namespace AutoMate.Plugins.Types
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum StopMode
  {
    Success,
    Failure
  }
}
