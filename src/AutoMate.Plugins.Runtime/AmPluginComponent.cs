using System;
using System.Diagnostics;

namespace AutoMate.Plugins
{
  /// <summary>
  /// The base of a plug-in's component: what it offers, and the services it needs from the machine
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class AmPluginComponent
  {
    protected AmPluginComponent()
    {
      Info = new PluginInfo(GetType().Assembly);
    }

    public PluginInfo Info { get; private set; }

    public AmlParam CreateParam(string tagline)
    {
      return new AmlParam(tagline);
    }

    public void WriteToWindowsLog(int eventId, string format, object[] args)
    {
      EventLog.WriteEntry(GetType().Name, string.Format(format, args), EventLogEntryType.Error, eventId);
    }

    public string GetApplicationDataPath()
    {
      return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }
  }
}
