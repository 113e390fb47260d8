using System;

namespace AutoMate.Plugins
{
  /// <summary>
  /// Marks an ActivityInfo as an activity of the given action, under the name
  /// that the ACTIVITY parameter of a step gives
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ActivityAttribute : Attribute
  {
    public Type Action { get; set; }

    public string Name { get; set; }
  }
}
