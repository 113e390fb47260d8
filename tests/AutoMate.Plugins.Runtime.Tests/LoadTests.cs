using System.Linq;
using AutoMate.Plugins.Runtime;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class LoadTests
  {
    [Fact]
    public void InitializeFindsTheRuntimesAndExecuteRunsTheStep()
    {
      TestPlugin plugin = new TestPlugin();
      TaskEngine engine = new TaskEngine();
      engine.Variables["who"] = "World";
      plugin.pCallback = engine;
      plugin.Initialize("AMTEST");
      string name = null, bound = null;
      plugin.Step = (rt, args) => { name = args.Parameters.GetString("name"); bound = args.Binder.GetString("NAME"); };

      int code;
      string text;
      StepResult result = plugin.Execute("<AMTEST ACTIVITY=\"Do\" NAME=\"%who%\" />", out code, out text);

      Assert.Equal(StepResult.kNormalStep, result);
      Assert.Equal("%who%", name);
      Assert.Equal("World", bound);
      Assert.Equal(new[] { "LogVerboseMessage: Test action - Do: starting.", "LogVerboseMessage: Test action - Do: ended." }, engine.Calls);
      ActionRuntime test = plugin.mRuntimes.Values.OfType<TestActionRuntime>().Single();
      Assert.IsType<GenericActionRuntime>(plugin.mRuntimes.Values.Single(r => r.Info is SoloAction));
      Assert.Equal(new[] { typeof(DoRuntime), typeof(AdminRuntime), typeof(SoloRuntime) }, test.ActivityRuntimes.Select(r => r.GetType()));
    }
  }
}
