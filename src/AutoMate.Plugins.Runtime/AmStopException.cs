using System;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AmStopException : Exception
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    public AmStopException() : base() { }
  }
}
