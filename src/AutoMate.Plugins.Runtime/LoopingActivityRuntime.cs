/*
 * Base for activities that repeat: each ExecuteStep call performs one iteration, and loop state is
 * kept per session across calls. The first call for a session runs Reset, stores the new state and
 * tells the host a loop started. Later calls advance with MoveNext and run ExecuteIteration. When
 * MoveNext returns false, or the host is in a break-loop state, the state is cleaned up and the
 * host is told the loop finished.
 */
using System.Collections.Generic;
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins.Runtime
{
  public class LoopState
  {
    public IDataBinder Binder { get; set; }
    public object LoopParameter { get; set; }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class LoopingActivityRuntime : ActivityRuntime
  {
    protected LoopingActivityRuntime()
    {
      States = new Dictionary<string, LoopState>();
    }
    private Dictionary<string, LoopState> States { get; set; }

    protected abstract void Reset(LoopArgs args);
    protected abstract bool MoveNext(LoopState state);
    protected abstract void ExecuteIteration(LoopState state);

    protected sealed override void ExecuteStep(ExecuteArgs args)
    {
      // The session key comes from the host for this runtime's type name, so different sessions
      // keep separate loops.
      string sessionId = Runtime.Callback.SessionNameForStep(GetType().FullName);

      LoopState state = null;
      lock (_sessionLock)
      {
        if (States.ContainsKey(sessionId))
          state = States[sessionId];
      }

      if (state == null)
      {
        LoopArgs loopargs = new LoopArgs
        {
          Binder = args.Binder,
          Parameters = args.Parameters,
          SessionName = args.SessionName,
          LoopParameter = null,
        };
        Reset(loopargs);

        state = new LoopState
        {
          Binder = args.Binder,
          LoopParameter = loopargs.LoopParameter,
        };
        lock (_sessionLock)
        {
          States.Add(sessionId, state);
        }

        Runtime.Callback.StartLoop();
        Log(R.StartingLoop);
      }

      // A loop that is broken or exhausted has its state removed, so the next call for that
      // session starts over with Reset.
      if (Runtime.Callback.InBreakLoopState())
      {
        CleanUpState(sessionId, state);
        return;
      }

      if (MoveNext(state))
        ExecuteIteration(States[sessionId]);
      else
        CleanUpState(sessionId, state);
    }

    private object _sessionLock = new object();

    private void CleanUpState(string sessionId, LoopState state)
    {
      // Clean up state
      this.CleanUp(state);
      lock (_sessionLock)
      {
        States.Remove(sessionId);
      }
      Runtime.Callback.FinishLoop();
    }

    protected virtual void CleanUp(LoopState state)
    {
    }
  }
}
