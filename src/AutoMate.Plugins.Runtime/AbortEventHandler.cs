/*
 * Delegate signature for handlers receiving an abort notification with its arguments.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public delegate void AbortEventHandler(object sender, AbortEventArgs args);
}
