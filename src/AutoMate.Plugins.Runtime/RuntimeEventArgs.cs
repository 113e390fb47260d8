/*
 * Common arguments for runtime events: the parameter, data binder and session name, which are
 * read-only outside this assembly.
 */
using System;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class RuntimeEventArgs : EventArgs
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    public AmlParam Parameters { get; internal set; }

    [System.Runtime.InteropServices.ComVisible(false)]
    public IDataBinder Binder { get; internal set; }

    [System.Runtime.InteropServices.ComVisible(false)]
    public string SessionName { get; internal set; }
  }
}
