/*
 * Builds the plug-in's catalogue by reflection over an assembly. It makes one instance of each
 * concrete ActionInfo subclass, then one of each ActivityInfo subclass that carries an Activity
 * attribute, linking every activity to its action in both directions. Lookups find actions by type
 * or by AML element name, and activities by type or by step.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AutoMate.Plugins
{
  /// <summary>
  /// The actions and activities that a plug-in's assembly declares
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class PluginInfo
  {
    private List<ActionInfo> mActions;
    private List<ActivityInfo> mActivities;

    public PluginInfo(Assembly assembly)
    {
      mActions = new List<ActionInfo>();
      mActivities = new List<ActivityInfo>();
      Type[] types = assembly.GetTypes();

      // All actions are created before any activity so that FindAction in the second pass can see
      // every action, whatever order GetTypes returns.
      foreach (Type type in types)
      {
        if (!type.IsAbstract && type.IsSubclassOf(typeof(ActionInfo)))
          mActions.Add((ActionInfo)Activator.CreateInstance(type));
      }

      foreach (Type type in types)
      {
        ActivityAttribute attr = (ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute), false);
        if (attr != null && type.IsSubclassOf(typeof(ActivityInfo)))
        {
          ActivityInfo activity = (ActivityInfo)Activator.CreateInstance(type);
          activity.Action = FindAction(attr.Action);
          activity.Name = attr.Name;
          activity.Action.Activities.Add(activity);
          mActivities.Add(activity);
        }
      }
    }

    public ActionInfo FindAction(Type type)
    {
      return mActions.Find(a => a.GetType() == type);
    }

    public ActivityInfo FindActivity(Type type)
    {
      return mActivities.Find(a => a.GetType() == type);
    }

    /// <summary>
    /// Returns the action whose AML element has the given name, ignoring case
    /// </summary>
    public ActionInfo GetAction(string name)
    {
      return mActions.Find(a => string.Equals(a.GetMetadata().Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The element name picks the action first, then that action picks the activity from ACTIVITY;
    /// an unknown element gives null.
    /// </summary>
    public ActivityInfo FindActivity(AmlParam p)
    {
      ActionInfo action = GetAction(p.Name);
      return action == null ? null : action.GetActivity(p);
    }
  }
}
