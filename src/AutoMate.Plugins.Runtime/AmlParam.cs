using System;
using System.Xml;
using AutoMate.Plugins.Runtime;

namespace AutoMate.Plugins
{
  /// <summary>
  /// One AML step, such as &lt;AMSAMPLE ACTIVITY="greet" NAME="World" /&gt;
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AmlParam
  {
    private XmlElement mElement;

    public AmlParam(string tagline)
    {
      XmlDocument document = new XmlDocument();
      document.LoadXml(tagline);
      mElement = document.DocumentElement;
      Markup = tagline;
    }

    public string Markup { get; private set; }

    public string Name
    {
      get { return mElement.Name; }
    }

    public ActivityInfo Activity { get; set; }

    public bool Has(string name)
    {
      return GetString(name) != null;
    }

    /// <summary>
    /// Returns the value of the named attribute, ignoring case, or null when the step has none
    /// </summary>
    public string GetString(string name)
    {
      foreach (XmlAttribute attribute in mElement.Attributes)
      {
        if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase)) return attribute.Value;
      }
      return null;
    }

    public void LoadMaps(ActionInfo action)
    {
      // No caller shows what maps an action gives a step: nothing is loaded.
    }

    public void ApplyActivityConstraints(ActivityRuntime runtime)
    {
      // No caller shows what constraints an activity puts on a step: nothing is applied.
    }
  }
}
