/*
 * Arguments for Reset, which sets LoopParameter to seed the loop's state.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LoopArgs : RuntimeEventArgs
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    public object LoopParameter { get; set; }
  }
}
