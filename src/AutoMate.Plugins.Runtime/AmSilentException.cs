/*
 * Exception carrying a StepResult; the int constructor casts its argument and delegates, so both
 * constructors set Result the same way.
 */
using System;

using Interop.AM10ActionPluginTemplate;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AmSilentException : Exception
  {
    public AmSilentException(int result)
      : this((StepResult)result)
    {
    }

    public AmSilentException(StepResult result)
      : base()
    {
      Result = result;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public StepResult Result { get; private set; }
  }
}
