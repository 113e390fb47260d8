/*
 * Exception signalling an abort, which the runtime reports as RuntimeAbort.
 */
using System;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AmAbortException : Exception
  {
    public AmAbortException() : base() { }
  }
}
