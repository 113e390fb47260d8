/*
 * Groups the activity runtimes of one action and sends each execution request to the runtime
 * registered for the parameter's activity. Execute pushes the chosen runtime onto a stack for the
 * length of the call, so RaiseTaskAborting can pass an abort to whichever activity is running.
 */
using System.Collections;
using System.Collections.Generic;
using Interop.AM10ActionPluginTemplate;

namespace AutoMate.Plugins.Runtime
{
  public abstract class ActionRuntime
  {
    private SessionList mSessions;
    private Dictionary<ActivityInfo, ActivityRuntime> mRuntimes;

    protected ActionRuntime()
    {
      mExecutingStack = new Stack();
      mSessions = new SessionList();
      mRuntimes = new Dictionary<ActivityInfo, ActivityRuntime>();
    }

    public void AddActivityRuntime(ActivityInfo info, ActivityRuntime runtime)
    {
      // Dictionary.Add throws if the same activity is registered twice.
      mRuntimes.Add(info, runtime);
    }

    public IEnumerable<ActivityRuntime> ActivityRuntimes
    {
      get { return mRuntimes.Values; }
    }

    public AmRuntime Runtime { get; set; }

    public ActionInfo Info { get; set; }

    public SessionList Sessions
    {
      get
      {
        return mSessions;
      }
    }

    internal void RaiseTaskAborting()
    {
      if (mExecutingStack.Count > 0)
      {
        lock (mExecutingStack)
        {
          (mExecutingStack.Peek() as ActivityRuntime).RaiseTaskAborting();
        }
      }
    }

    internal StepResult Execute(AmlParam p)
    {
      ActivityInfo activity = Info.GetActivity(p);
      // Unknown or unregistered activities are rejected before anything is pushed.
      if (activity == null || !mRuntimes.ContainsKey(activity))
        throw new ActionNotSupportedException();

      var runtime = mRuntimes[activity];
      mExecutingStack.Push(runtime);
      p.Activity = activity;
      p.ApplyActivityConstraints(runtime);

      try
      {
        runtime.Execute(p);
        return runtime.StepResult;
      }
      finally
      {
        // The pop runs even when the activity throws, so the stack stays matched to the calls in
        // progress.
        if (mExecutingStack.Count > 0)
        {
          lock (mExecutingStack)
          {
            mExecutingStack.Pop();
          }
        }
      }
    }
    private Stack mExecutingStack;
  }
}
