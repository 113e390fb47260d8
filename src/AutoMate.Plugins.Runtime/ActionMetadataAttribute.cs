using System;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ActionMetadataAttribute : MetadataAttribute
  {
    /// <summary>
    /// The name of the action's AML element
    /// </summary>
    public string Name { get; set; }
  }
}
