using System;
using AutoMate.Plugins.Runtime;

namespace AutoMate.Plugins.Runtime.Tests
{
  // A small plug-in, declared as a plug-in author would: each test gives the
  // "do" activity its body through Step.
  public class TestPlugin : AmRuntime
  {
    public Action<ActivityRuntime, ExecuteArgs> Step;
  }

  public static class TestTitles
  {
    public const string TestTitle = "Test action";
  }

  [ActionMetadata(Name = "AMTEST", TitleResource = "TestTitle", ResourceType = typeof(TestTitles))]
  public class TestAction : ActionInfo
  {
  }

  [Activity(Action = typeof(TestAction), Name = "do")]
  [ActivityMetadata(TitleResource = "Do")]
  public class DoActivity : ActivityInfo
  {
  }

  [Activity(Action = typeof(TestAction), Name = "admin")]
  [ActivityMetadata(TitleResource = "Admin", Traits = ActivityTraits.Elevated)]
  public class AdminActivity : ActivityInfo
  {
  }

  [ActionMetadata(Name = "AMSOLO", TitleResource = "Solo")]
  public class SoloAction : ActionInfo
  {
  }

  [Activity(Action = typeof(SoloAction), Name = "solo")]
  [ActivityMetadata(TitleResource = "Solo step")]
  public class SoloActivity : ActivityInfo
  {
  }

  [ActionRuntime(Executes = typeof(TestAction))]
  [ExternalRuntimeReference(ActivityRuntime = typeof(SoloRuntime))]
  public class TestActionRuntime : ActionRuntime
  {
  }

  [ActivityRuntime(Executes = typeof(DoActivity))]
  public class DoRuntime : ActivityRuntime
  {
    protected override void ExecuteStep(ExecuteArgs args)
    {
      ((TestPlugin)Runtime).Step(this, args);
    }
  }

  [ActivityRuntime(Executes = typeof(AdminActivity))]
  public class AdminRuntime : DoRuntime
  {
  }

  [ActivityRuntime(Executes = typeof(SoloActivity))]
  public class SoloRuntime : DoRuntime
  {
  }
}
