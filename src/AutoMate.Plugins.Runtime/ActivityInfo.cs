using System;

namespace AutoMate.Plugins
{
  /// <summary>
  /// An activity of an action; a plug-in describes each with a subclass
  /// that carries its Activity and ActivityMetadata
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class ActivityInfo
  {
    public ActionInfo Action { get; internal set; }

    internal string Name { get; set; }

    public ActivityMetadataAttribute GetMetadata()
    {
      return (ActivityMetadataAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityMetadataAttribute), false);
    }

    public DataBinder CreateBinder(AmlParam p, IRuntimeContext context)
    {
      return new DataBinder(p, context);
    }
  }
}
