/*
 * Activity metadata that adds Traits to the TitleResource and ResourceType of MetadataAttribute.
 */
using System;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ActivityMetadataAttribute : MetadataAttribute
  {
    public ActivityTraits Traits { get; set; }
  }
}
