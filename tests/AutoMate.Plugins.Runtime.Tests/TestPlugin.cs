/*
 * Declares the plug-in the tests run against: action AMTEST with do, admin, if and each
 * activities, and action AMSOLO, whose solo runtime TestActionRuntime names through
 * ExternalRuntimeReference. The do, admin and solo runtimes all invoke the delegate a test stores
 * in TestPlugin.Step. PluginTest builds a new plug-in and TaskEngine for each test, so Do can set
 * Step and then execute a do tagline.
 */
using System;
using System.Collections.Generic;
using AutoMate.Plugins.Runtime;
using Interop.AM10ActionPluginTemplate;

namespace AutoMate.Plugins.Runtime.Tests
{
  // A small plug-in, declared as a plug-in author would: each test gives the
  // "do" activity its body through Step.
  public class TestPlugin : AmRuntime
  {
    /// <summary>
    /// Set by PluginTest.Do before each Execute and invoked by DoRuntime through a cast of Runtime.
    /// </summary>
    public Action<ActivityRuntime, ExecuteArgs> Step;
  }

  public static class TestTitles
  {
    public const string TestTitle = "Test action";
  }

  [ActionMetadata(Name = "AMTEST", TitleResource = "TestTitle", ResourceType = typeof(TestTitles))]
  public class TestAction : ActionInfo
  {
    public TestAction()
    {
      // The passphrase Encrypt and Decrypt use when the caller gives none.
      CryptPassphrase = "secret";
    }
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

  [Activity(Action = typeof(TestAction), Name = "if")]
  [ActivityMetadata(TitleResource = "If")]
  public class IfActivity : ActivityInfo
  {
  }

  [Activity(Action = typeof(TestAction), Name = "each")]
  [ActivityMetadata(TitleResource = "Each")]
  public class EachActivity : ActivityInfo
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
    /// <summary>
    /// AdminRuntime and SoloRuntime derive from DoRuntime, so they run the same Step delegate.
    /// </summary>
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

  [ActivityRuntime(Executes = typeof(IfActivity))]
  public class IfRuntime : ConditionalActivityRuntime
  {
    protected override bool Evaluate(EvaluateArgs args)
    {
      // The condition is the text of the EXPRESSION parameter, passed to EvaluateIfExpression.
      return EvaluateIfExpression(args.Binder.GetString("EXPRESSION"));
    }
  }

  // Logs each item of ITEMS, one a step; the item "stop" breaks the loop.
  [ActivityRuntime(Executes = typeof(EachActivity))]
  public class EachRuntime : LoopingActivityRuntime
  {
    protected override void Reset(LoopArgs args)
    {
      // Reset refills the queue from the comma-separated ITEMS. MoveNext then reports whether
      // items remain, and each iteration takes one item off the front.
      args.LoopParameter = new Queue<string>(args.Binder.GetString("ITEMS").Split(','));
    }

    protected override bool MoveNext(LoopState state)
    {
      return ((Queue<string>)state.LoopParameter).Count > 0;
    }

    protected override void ExecuteIteration(LoopState state)
    {
      string item = ((Queue<string>)state.LoopParameter).Dequeue();
      Log(item);
      if (item == "stop") Break();
    }

    protected override void CleanUp(LoopState state)
    {
      Log("cleaned up");
    }
  }

  public class Session : IDisposable
  {
    /// <summary>
    /// Set by Dispose, so SessionTests can see whether the session list disposed a session.
    /// </summary>
    public bool Disposed;

    public void Dispose()
    {
      Disposed = true;
    }
  }

  // Each test gets a new plug-in, initialized with a task engine as its callback.
  public abstract class PluginTest
  {
    protected readonly TestPlugin Plugin = new TestPlugin();
    protected readonly TaskEngine Engine = new TaskEngine();
    /// <summary>
    /// Code and Text receive the out values of the last Execute, and VariableTests compares Code
    /// with an exception's Code.
    /// </summary>
    protected int Code;
    protected string Text;

    protected PluginTest()
    {
      // The engine is set as the callback before Initialize is given the action name.
      Plugin.pCallback = Engine;
      Plugin.Initialize("AMTEST");
    }

    protected StepResult Run(string tagline)
    {
      return Plugin.Execute(tagline, out Code, out Text);
    }

    protected StepResult Do(Action<ActivityRuntime, ExecuteArgs> step, string parameters = "")
    {
      Plugin.Step = step;
      // Parameters go inside the tag, so SESSION="S1" gives <AMTEST ACTIVITY="do" SESSION="S1"/>.
      return Run("<AMTEST ACTIVITY=\"do\" " + parameters + "/>");
    }
  }
}
