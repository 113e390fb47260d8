/*
 * Checks the steps that steer a task. An if step passes its evaluated condition to ExecuteIf, and
 * a loop step runs one item on each run of the same tagline until it finishes or breaks.
 */
using System.Linq;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class FlowTests : PluginTest
  {
    [Theory]
    [InlineData("true", "ExecuteIf: True")]
    [InlineData("false", "ExecuteIf: False")]
    public void AnIfStepHandsTheEngineItsCondition(string flag, string call)
    {
      Engine.Variables["flag"] = flag;

      Assert.Equal(StepResult.kNormalStep, Run("<AMTEST ACTIVITY=\"if\" EXPRESSION=\"%flag%\" />"));
      Assert.Contains(call, Engine.Calls);
    }

    [Theory]
    [InlineData("a,b", 3, new[] { "StartLoop", "a", "b", "cleaned up", "FinishLoop" })]
    [InlineData("a,stop,b", 3, new[] { "StartLoop", "a", "stop", "BreakLoop", "cleaned up", "FinishLoop" })]
    public void ALoopRunsAnIterationAStepUntilItEndsOrBreaks(string items, int steps, string[] calls)
    {
      // Three runs of one step. With "a,b" the runs give a, b, then cleanup and FinishLoop. With
      // "a,stop,b" the item stop calls BreakLoop, the third run cleans up, and b never runs.
      for (int i = 0; i < steps; i++)
        Assert.Equal(StepResult.kNormalStep, Run("<AMTEST ACTIVITY=\"each\" ITEMS=\"" + items + "\" />"));

      // Drops the action's start and end log lines and the loop's start message, then strips the
      // verbose prefix, leaving only the item lines and the loop calls in order.
      Assert.Equal(calls, Engine.Calls.Where(c => !c.Contains(": Test action") && c != "LogVerboseMessage: Starting loop.").Select(c => c.Replace("LogVerboseMessage: ", "")));
    }
  }
}
