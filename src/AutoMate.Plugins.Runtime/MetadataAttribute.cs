using System;
using System.Reflection;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class MetadataAttribute : Attribute
  {
    public string TitleResource { get; set; }

    public Type ResourceType { get; set; }

    /// <summary>
    /// Returns the value of the named property, or the public static field of
    /// ResourceType that the value names, where there is one
    /// </summary>
    public string GetResourcedProperty(string propertyName)
    {
      string value = (string)GetType().GetProperty(propertyName).GetValue(this, null);
      if (ResourceType != null && value != null)
      {
        FieldInfo field = ResourceType.GetField(value, BindingFlags.Public | BindingFlags.Static);
        if (field != null) return (string)field.GetValue(null);
      }
      return value;
    }
  }
}
