/*
 * Exception signalling a stop, which the runtime reports as RuntimeStop.
 */
using System;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AmStopException : Exception
  {
    public AmStopException() : base() { }
  }
}
