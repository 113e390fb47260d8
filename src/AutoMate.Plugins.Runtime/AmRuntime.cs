/*
 * Entry point the host calls through IAM10Actions. Initialize scans the plugin assembly for
 * attributed runtime classes and attaches activity runtimes under action runtimes. Execute turns a
 * tagline into a parameter and dispatches it to the matching action runtime. Abort passes an abort
 * to the action that is currently executing. Exceptions on the action path become StepResult
 * values: stop and abort also notify the host callback, and other failures report a code and
 * message through the callback. Execute and Abort share a stack of executing action runtimes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using AmParam = AutoMate.Plugins.AmlParam;

using Interop.AM10ActionPluginTemplate;
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public abstract class AmRuntime : AmPluginComponent, IAM10Actions
  {
    /// <summary>
    /// Event id used for each unhandled-error entry written to the Windows log.
    /// </summary>
    private const int LogEventIdUnhandledError = 1000;
    /// <summary>
    /// Guards Initialize so the assembly scan runs at most once per instance.
    /// </summary>
    private bool mInitialized;
    public AmRuntime()
    {
      mInitialized = false;
      mExecutingStack = new Stack();
      mRuntimes = new Dictionary<ActionInfo, ActionRuntime>();
      mSessions = new SessionList();
    }
    /// <summary>
    /// Resolves the activity, then its action runtime, and runs it. result starts as False so the
    /// catch blocks can tell whether a result has already been set.
    /// </summary>
    private StepResult Execute(AmlParam p, ref int errorCode, ref string errorMessage)
    {
      StepResult result = StepResult.False;
      try
      {
        ActivityInfo activity = Info.FindActivity(p);
        if (activity == null)
          throw new ActionNotSupportedException();

        if (!mRuntimes.ContainsKey(activity.Action))
          throw new ActionNotSupportedException();

        // Loads the action's maps into the parameter before its runtime executes it.
        p.LoadMaps(activity.Action);

        ActionRuntime actionRuntime = mRuntimes[activity.Action];

        // Pushed so Abort can reach this action while it runs; the finally below pops it even when
        // the action throws.
        mExecutingStack.Push(actionRuntime);

        try
        {
          result = actionRuntime.Execute(p);
        }
        finally
        {
          if (mExecutingStack.Count > 0)
          {
            lock (mExecutingStack)
            {
              mExecutingStack.Pop();
            }
          }
        }
      }
      catch (AmStopException)
      {
        // on stop exception throw RuntimeStop
        if (Callback != null) Callback.ThrowAbort();
        result = StepResult.RuntimeStop;
      }
      catch (AmAbortException)
      {
        // on abort exception throw RuntimeAbort
        if (Callback != null) Callback.ThrowAbort();
        result = StepResult.RuntimeAbort;
      }
      catch (VariableUpdateException ex)
      {
        // Without a host callback the error has nowhere to go, so Failed is returned and the ref
        // outputs keep their earlier values.
        if (Callback == null) return StepResult.Failed;
        errorCode = ex.Code;
        errorMessage = ex.Message;
        // Variable update errors are reported only through the error outputs, not through
        // Callback.ThrowError.
        result = StepResult.Failed;
      }
      catch (AutoMateException ex)
      {
        if (Callback == null) return StepResult.Failed;
        errorCode = ex.Code;
        errorMessage = ex.Message;

        if (result == StepResult.False)// If this step already threw an error being 
          //silent, don't throw the error on to the AM core.
          result = (StepResult)Callback.ThrowError(errorCode, errorMessage);
      }
      catch (Exception ex)
      {
        // The log entry holds the runtime type name, the parameter markup, the message and the
        // stack trace, with null values replaced by empty strings.
        WriteToWindowsLog(LogEventIdUnhandledError, R.WindowsLogUnhandledError, new object[] { this.GetType().Name ?? string.Empty, p.Markup, ex.Message ?? string.Empty, ex.StackTrace ?? string.Empty });

        if (Callback == null) return StepResult.Failed;
        // The host gets a generic code and message instead of the exception's own text.
        errorCode = ActivityException.UnhandledErrorCode;
        errorMessage = R.ErrorUnhandledException;
        if (result == StepResult.False)// If this step already threw an error being 
          //silent, don't throw the error on to the AM core.
          result = (StepResult)Callback.ThrowError(errorCode, errorMessage);
      }

      return result;
    }
    public IAM10ActionPluginCallback Callback
    {
      get
      {
        return mCallback;
      }
    }
    /// <summary>
    /// Action runtimes currently executing: Execute pushes and pops, and Abort peeks.
    /// </summary>
    private Stack mExecutingStack;
    /// <summary>
    /// Exposed as AMSessions; separate from each action runtime's own Sessions, which is the list
    /// CleanUp clears.
    /// </summary>
    public SessionList mSessions;
    public SessionList AMSessions
    {
      get
      {
        return mSessions;
      }
    }
    /// <summary>
    /// Wires runtimes in three passes: it collects attributed activity and action runtime types,
    /// attaches each activity runtime to its action runtime, then adds activity runtimes named by
    /// ExternalRuntimeReference attributes.
    /// </summary>
    public void Initialize(string actionName)
    {
      if (mInitialized) return;

      mInitialized = true;
      // Only types declared in the plugin's own assembly are considered.
      Type[] types = this.GetType().Assembly.GetTypes();

      Dictionary<ActivityInfo, ActivityRuntime> activities = new Dictionary<ActivityInfo, ActivityRuntime>();

      foreach (Type type in types)
      {
        // A type deriving from ActivityRuntime is handled only in this branch, so it is never also
        // registered as an action runtime.
        if (type.IsSubclassOf(typeof(ActivityRuntime)))
        {
          object[] attributes = type.GetCustomAttributes(typeof(ActivityRuntimeAttribute), false);
          if (attributes != null && attributes.Length > 0)
          {
            ActivityRuntimeAttribute attr = (ActivityRuntimeAttribute)attributes[0];
            if (attr.Executes != null)
            {
              ActivityInfo activityInfo = Info.FindActivity(attr.Executes);
              if (activityInfo != null)
              {
                // If two classes execute the same activity, the first one met is kept and later
                // ones are ignored.
                if (!activities.ContainsKey(activityInfo))
                  activities.Add(activityInfo, (ActivityRuntime)Activator.CreateInstance(type));
              }
            }
          }
        }
        else if (type.IsSubclassOf(typeof(ActionRuntime)))
        {
          object[] attributes = type.GetCustomAttributes(typeof(ActionRuntimeAttribute), false);
          if (attributes != null && attributes.Length > 0)
          {
            ActionRuntimeAttribute attr = (ActionRuntimeAttribute)attributes[0];
            if (attr.Executes != null)
            {
              ActionInfo actionInfo = Info.FindAction(attr.Executes);
              if (actionInfo != null)
              {
                // As with activities, the first action runtime found for an action wins.
                if (!mRuntimes.ContainsKey(actionInfo))
                {
                  ActionRuntime actionRuntime = (ActionRuntime)Activator.CreateInstance(type);
                  actionRuntime.Runtime = this;
                  actionRuntime.Info = actionInfo;
                  mRuntimes.Add(actionInfo, actionRuntime);
                }
              }
            }
          }
        }
      }

      // Second pass: an activity whose action has no attributed action runtime gets a
      // GenericActionRuntime created for that action, so each collected activity ends up under an
      // action runtime.
      foreach (KeyValuePair<ActivityInfo, ActivityRuntime> kvp in activities)
      {
        ActivityInfo activityInfo = kvp.Key;
        ActivityRuntime activityRuntime = kvp.Value;
        ActionInfo actionInfo = activityInfo.Action;
        ActionRuntime actionRuntime;

        if (mRuntimes.ContainsKey(actionInfo))
        {
          actionRuntime = mRuntimes[actionInfo];
        }
        else
        {
          actionRuntime = new GenericActionRuntime();
          actionRuntime.Runtime = this;
          actionRuntime.Info = actionInfo;
          mRuntimes.Add(actionInfo, actionRuntime);
        }

        activityRuntime.Action = actionRuntime;
        activityRuntime.Info = activityInfo;
        actionRuntime.AddActivityRuntime(activityInfo, activityRuntime);
      }

      // Third pass: each action runtime may reference activity runtime types; each reference
      // creates a new instance registered under this action runtime, not under the runtime of the
      // activity's own action.
      foreach (ActionRuntime actionRuntime in mRuntimes.Values)
      {
        object[] attributes = actionRuntime.GetType().GetCustomAttributes(typeof(ExternalRuntimeReferenceAttribute), false);
        if (attributes == null)
          continue;

        foreach (ExternalRuntimeReferenceAttribute attr in attributes)
        {
          Type activityRuntime = attr.ActivityRuntime;
          object[] attributesRt = activityRuntime.GetCustomAttributes(typeof(ActivityRuntimeAttribute), false);
          // A referenced type without ActivityRuntimeAttribute is skipped.
          if (attributesRt == null || attributesRt.Length < 1)
            continue;

          ActivityRuntimeAttribute rtAttr = (ActivityRuntimeAttribute)attributesRt[0];
          Type executes = rtAttr.Executes;
          ActivityInfo activityInfo = Info.FindActivity(executes);

          if (activityInfo != null)
          {
            // The reference is taken only if the activity's own action has a registered runtime;
            // AddActivityRuntime throws if this action runtime already holds that activity.
            if (mRuntimes.ContainsKey(activityInfo.Action))
            {
              ActivityRuntime rt = (ActivityRuntime)Activator.CreateInstance(attr.ActivityRuntime);
              rt.Action = actionRuntime;
              rt.Info = activityInfo;
              actionRuntime.AddActivityRuntime(activityInfo, rt);
            }
          }
        }
      }
    }
    /// <summary>
    /// Signals only the action on top of the executing stack, which passes the abort to its current
    /// activity; with nothing executing it does nothing.
    /// </summary>
    public void Abort()
    {
      if (mExecutingStack.Count > 0)
      {
        lock (mExecutingStack)
        {
          (mExecutingStack.Peek() as ActionRuntime).RaiseTaskAborting();
        }
      }
    }
    /// <summary>
    /// Disposes and clears all sessions of the named action's runtime; an unknown action name is
    /// ignored.
    /// </summary>
    public void CleanUp(string ActionName)
    {
      ActionInfo action = Info.GetAction(ActionName);
      if (action != null)
      {
        if (mRuntimes.ContainsKey(action))
        {
          ActionRuntime runtime = mRuntimes[action];
          runtime.Sessions.Clear();
        }
      }
    }
    /// <summary>
    /// Host-facing entry. Outputs start at zero and empty, a tagline that cannot be turned into a
    /// parameter is logged and reported as an unhandled error, and everything else goes through the
    /// private Execute.
    /// </summary>
    public StepResult Execute(string strTagline, out int iErrorCode, out string strErrorText)
    {
      iErrorCode = 0;
      strErrorText = String.Empty;

      AmlParam p;
      try
      {
        p = CreateParam(strTagline);
      }
      catch (Exception ex)
      {
        WriteToWindowsLog(LogEventIdUnhandledError, R.WindowsLogUnhandledError, new object[] { this.GetType().Name ?? string.Empty, strTagline, ex.Message ?? string.Empty, ex.StackTrace ?? string.Empty });
        if (Callback == null) return StepResult.Failed;
        iErrorCode = ActivityException.UnhandledErrorCode;
        strErrorText = R.ErrorUnhandledException;
        // ThrowError's integer result is cast and returned as the step result.
        return (StepResult)Callback.ThrowError(iErrorCode, strErrorText);
      }

      return Execute(p, ref iErrorCode, ref strErrorText);
    }
    /// <summary>
    /// Null clears the stored callback; any other value must implement IAM10ActionPluginCallback,
    /// or the cast throws InvalidCastException.
    /// </summary>
    public object pCallback
    {
      get
      {
        return mCallback;
      }
      set
      {
        if (value == null)
        {
          if (mCallback != null)
          {
            mCallback = null;
          }
          return;
        }
        mCallback = (IAM10ActionPluginCallback)value;
      }
    }
    /// <summary>
    /// Same pattern as pCallback, for the variable engine: null clears it, and other values are
    /// cast to IAM10VariableEngine.
    /// </summary>
    public object AutoMateVariableEngineIntf
    {
      get
      {
        return _AutoMateVariableEngineIntf;
      }
      set
      {
        if (value == null)
        {
          if (_AutoMateVariableEngineIntf != null)
          {
            _AutoMateVariableEngineIntf = null;
          }
          return;
        }
        _AutoMateVariableEngineIntf = (IAM10VariableEngine)value;
      }
    }
    public IAM10VariableEngine AutoMateVariableEngine
    {
      get
      {
        return _AutoMateVariableEngineIntf;
      }
    }
    public void Reset()
    {
    }
    public void Pause()
    {
    }
    public void Resume()
    {
    }
    public string GetIfActions()
    {
      return string.Empty;
    }
    public string GetLoopActions()
    {
      return string.Empty;
    }
    protected IAM10ActionPluginCallback mCallback;

    protected Interop.AM10ActionPluginTemplate.IAM10VariableEngine _AutoMateVariableEngineIntf;
    /// <summary>
    /// Maps each ActionInfo to its action runtime; filled by Initialize and read by Execute and
    /// CleanUp.
    /// </summary>
    public Dictionary<ActionInfo, ActionRuntime> mRuntimes;
  }
}
