using System;
using System.Collections.Generic;

namespace AutoMate.Plugins
{
  /// <summary>
  /// An action that a plug-in offers; a plug-in describes each with a subclass
  /// that carries its ActionMetadata
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class ActionInfo
  {
    protected ActionInfo()
    {
      Activities = new List<ActivityInfo>();
    }

    internal List<ActivityInfo> Activities { get; private set; }

    public string CryptPassphrase { get; protected set; }

    public bool IsSingleActivity
    {
      get { return Activities.Count == 1; }
    }

    public ActionMetadataAttribute GetMetadata()
    {
      return (ActionMetadataAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActionMetadataAttribute), false);
    }

    /// <summary>
    /// Returns the activity that the step's ACTIVITY names, ignoring case; the only activity
    /// of a single-activity action also answers a step that names none
    /// </summary>
    public ActivityInfo GetActivity(AmlParam p)
    {
      string name = p.GetString("ACTIVITY");
      if (name == null && IsSingleActivity) return Activities[0];
      return Activities.Find(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public string GetSessionName(AmlParam p)
    {
      return p.GetString("SESSION");
    }
  }
}
