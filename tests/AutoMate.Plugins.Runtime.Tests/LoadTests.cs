/*
 * Checks that Initialize builds a runtime for each action and its activities, in a fixed order,
 * and that Execute finds and runs the step. It also checks that a single-activity action answers a
 * step with no ACTIVITY, and that an activity name matches regardless of case.
 */
using System.Linq;
using AutoMate.Plugins.Runtime;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class LoadTests : PluginTest
  {
    [Fact]
    public void InitializeFindsTheRuntimesAndExecuteRunsTheStep()
    {
      Engine.Variables["who"] = "World";
      string name = null, bound = null;

      StepResult result = Do((rt, args) => { name = args.Parameters.GetString("name"); bound = args.Binder.GetString("NAME"); }, "NAME=\"%who%\"");

      Assert.Equal(StepResult.kNormalStep, result);
      // Parameters give the raw attribute, with "name" matching NAME regardless of case. The
      // binder passes "%who%" through the engine's Evaluate, which turns it into "World".
      Assert.Equal("%who%", name);
      Assert.Equal("World", bound);
      Assert.Equal(new[] { "LogVerboseMessage: Test action - Do: starting.", "LogVerboseMessage: Test action - Do: ended." }, Engine.Calls);
      ActionRuntime test = Plugin.mRuntimes.Values.OfType<TestActionRuntime>().Single();
      Assert.IsType<GenericActionRuntime>(Plugin.mRuntimes.Values.Single(r => r.Info is SoloAction));
      // Activity runtimes are expected in exactly this order.
      Assert.Equal(new[] { typeof(DoRuntime), typeof(AdminRuntime), typeof(IfRuntime), typeof(EachRuntime), typeof(SoloRuntime) }, test.ActivityRuntimes.Select(r => r.GetType()));
    }

    [Theory]
    [InlineData("<AMSOLO />", "LogVerboseMessage: Solo: starting.")]
    [InlineData("<AMTEST ACTIVITY=\"ADMIN\" />", "LogVerboseMessage: Test action - Admin: starting.")]
    public void SingleActivityAndElevatedStepsRun(string tagline, string startLine)
    {
      bool ran = false;
      Plugin.Step = (rt, args) => ran = true;

      Assert.Equal(StepResult.kNormalStep, Run(tagline));
      Assert.True(ran);
      Assert.Equal(startLine, Engine.Calls[0]);
    }
  }
}
