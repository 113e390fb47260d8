/*
 * Declares the AMSAMPLE action, four activities under it, and a runtime class for each activity.
 * PluginInfo scans this assembly for the Activity attributes to link each activity to its action,
 * and each ActivityRuntime attribute ties a runtime to the activity it executes.
 */
using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.Types;

namespace SamplePlugin
{
  /// <summary>
  /// The plug-in's COM class, which the host creates
  /// </summary>
  public class SamplePlugin : AmRuntime
  {
  }

  /// <summary>
  /// A step's element name is matched to Name ignoring case, so an amsample element also finds this
  /// action.
  /// </summary>
  [ActionMetadata(Name = "AMSAMPLE", TitleResource = "Sample")]
  public class SampleAction : ActionInfo
  {
  }

  /// <summary>
  /// Name is the ACTIVITY value that selects this activity, ignoring case; with four activities, a
  /// step that gives no ACTIVITY finds none of them.
  /// </summary>
  [Activity(Action = typeof(SampleAction), Name = "create")]
  [ActivityMetadata(TitleResource = "Create variable")]
  public class CreateActivity : ActivityInfo
  {
  }

  [Activity(Action = typeof(SampleAction), Name = "greet")]
  [ActivityMetadata(TitleResource = "Greet")]
  public class GreetActivity : ActivityInfo
  {
  }

  [Activity(Action = typeof(SampleAction), Name = "if")]
  [ActivityMetadata(TitleResource = "If")]
  public class IfActivity : ActivityInfo
  {
  }

  [Activity(Action = typeof(SampleAction), Name = "count")]
  [ActivityMetadata(TitleResource = "Count")]
  public class CountActivity : ActivityInfo
  {
  }

  [ActivityRuntime(Executes = typeof(CreateActivity))]
  public class CreateRuntime : ActivityRuntime
  {
    protected override void ExecuteStep(ExecuteArgs args)
    {
      CreateVariable(args.Parameters.GetString("NAME"), string.Empty, args.Binder.GetString("VALUE"), VariableType.Text, VariableOptions.None, false);
    }
  }

  [ActivityRuntime(Executes = typeof(GreetActivity))]
  public class GreetRuntime : ActivityRuntime
  {
    protected override void ExecuteStep(ExecuteArgs args)
    {
      UpdateVariable(args.Parameters.GetString("RESULTVARIABLE"), "Hello, " + args.Binder.GetString("NAME") + "!");
    }
  }

  [ActivityRuntime(Executes = typeof(IfActivity))]
  public class IfRuntime : ConditionalActivityRuntime
  {
    protected override bool Evaluate(EvaluateArgs args)
    {
      return EvaluateIfExpression(args.Parameters.GetString("EXPRESSION"));
    }
  }

  [ActivityRuntime(Executes = typeof(CountActivity))]
  public class CountRuntime : LoopingActivityRuntime
  {
    protected override void Reset(LoopArgs args)
    {
      args.LoopParameter = 0;
    }

    protected override bool MoveNext(LoopState state)
    {
      // With TO="3", calls after Reset move the parameter to 1, 2 and 3 and return true, then to 4
      // and return false; TO is parsed again on every call.
      state.LoopParameter = (int)state.LoopParameter + 1;
      return (int)state.LoopParameter <= int.Parse(state.Binder.GetString("TO"));
    }

    protected override void ExecuteIteration(LoopState state)
    {
      Log(LogType.Information, "Count {0}", state.LoopParameter);
    }
  }
}
