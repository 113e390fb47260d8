using System;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AmAbortException : Exception
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    public AmAbortException() : base() { }
  }
}
