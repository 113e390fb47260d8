/*
 * Delegate signature for handlers receiving ExecuteArgs with the sender.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public delegate void ExecuteEventHandler(object sender, ExecuteArgs args);
}
