/*
 * Checks work that a step runs on another thread through ThreadExecution. An Abort from a second
 * thread ends such a step with RuntimeAbort, progress reports come in while the work runs, and an
 * exception thrown by the work reaches the host as the step's error code.
 */
using System.Linq;
using System.Threading;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class BackgroundTests : PluginTest
  {
    [Fact]
    public void AbortFromAnotherThreadEndsTheStepQuietly()
    {
      // The work sets this event only once it is running, so Plugin.Abort is called while the step
      // is inside ThreadExecution.Execute and not before the step starts.
      ManualResetEventSlim running = new ManualResetEventSlim();
      bool raised = false, aborting = false;
      Thread abort = new Thread(() => { running.Wait(); Plugin.Abort(); });
      abort.Start();

      StepResult result = Do((rt, args) =>
      {
        rt.TaskAborting += (sender, e) => { raised = true; aborting = rt.IsTaskAborting; rt.Log("while aborting"); };
        ThreadExecution.Execute(() => { running.Set(); Thread.Sleep(10000); }, rt);
      });
      abort.Join();

      Assert.Equal(StepResult.RuntimeAbort, result);
      Assert.True(raised && aborting);
      Assert.Contains("ThrowAbort", Engine.Calls);
      // The TaskAborting handler does log, yet that line must not be recorded once the task is
      // aborting.
      Assert.DoesNotContain("LogVerboseMessage: while aborting", Engine.Calls);
      // The work would sleep 10 seconds; the abort cuts it short, so progress must never reach
      // 100.
      Assert.DoesNotContain(100, Engine.Progress);
    }

    [Fact]
    public void ThreadExecutionDoesTheWorkWhileProgressMoves()
    {
      bool done = false;

      StepResult result = Do((rt, args) => ThreadExecution.Execute(() => { Thread.Sleep(350); done = true; }, rt));

      Assert.Equal(StepResult.kNormalStep, result);
      Assert.True(done);
      // The 350 ms of work leaves time for at least one progress report strictly between 0 and
      // 100.
      Assert.Contains(Engine.Progress, p => p > 0 && p < 100);
    }

    [Fact]
    public void ThreadExecutionHandsTheFunctionsExceptionBack()
    {
      Do((rt, args) => ThreadExecution.Execute(() => { throw new VariableNotFoundException("v"); }, rt));

      Assert.Equal(new VariableNotFoundException("v").Code, Engine.ErrorCode);
    }
  }
}
