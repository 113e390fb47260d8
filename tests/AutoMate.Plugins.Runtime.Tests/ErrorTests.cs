/*
 * Checks how a step's failures reach the host. Unknown actions and activities, unhandled
 * exceptions, silent, stop and abort exceptions, a missing callback and Muffle are each traced
 * through the engine's recorded calls, its ThrowError arguments and the step result.
 */
using System;
using System.IO;
using System.Linq;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class ErrorTests : PluginTest
  {
    [Theory]
    [InlineData("<AMNONE />")]
    [InlineData("<AMTEST ACTIVITY=\"none\" />")]
    public void AnUnknownActionOrActivityGoesToTheHostAndItsAnswerIsTheResult(string tagline)
    {
      // Makes ThrowError answer kNormalStep, so a kNormalStep result shows that the step result is
      // the host's answer and not a fixed Failed.
      Engine.ErrorAnswer = StepResult.kNormalStep;
      ActionNotSupportedException expected = new ActionNotSupportedException();

      Assert.Equal(StepResult.kNormalStep, Run(tagline));
      Assert.Equal(new object[] { expected.Code, expected.Message }, new object[] { Engine.ErrorCode, Engine.ErrorText });
      Assert.Equal(new object[] { expected.Code, expected.Message }, new object[] { Code, Text });
    }

    /// <summary>
    /// "&lt;AMTEST ACTIVITY=" is not well-formed XML, so AmlParam's LoadXml throws before any
    /// activity runs. Both that and a step body that throws count as unhandled errors.
    /// </summary>
    [Theory]
    [InlineData("<AMTEST ACTIVITY=")]
    [InlineData("<AMTEST ACTIVITY=\"do\" />")]
    public void AnUnhandledErrorIsWrittenToTheEventLogAndGoesToTheHost(string tagline)
    {
      string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      // Under Mono, this variable sends EventLog writes to files in the given folder, which the
      // test then searches for the tagline.
      Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
      Plugin.Step = (rt, args) => { throw new InvalidOperationException("plug-in bug"); };

      Assert.Equal(StepResult.Failed, Run(tagline));
      Assert.Equal(ActivityException.UnhandledErrorCode, Engine.ErrorCode);
      Assert.Contains(Directory.GetFiles(log, "*.log", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains(tagline));
      Directory.Delete(log, true);
    }

    /// <summary>
    /// A silent exception gives its own result without ThrowAbort. Stop and abort both call
    /// ThrowAbort. None of the three goes through ThrowError.
    /// </summary>
    [Theory]
    [InlineData("silent", StepResult.RuntimeStop, false)]
    [InlineData("stop", StepResult.RuntimeStop, true)]
    [InlineData("abort", StepResult.RuntimeAbort, true)]
    public void SilentStopAndAbortExceptionsGiveTheirResults(string kind, StepResult expected, bool abortThrown)
    {
      StepResult result = Do((rt, args) =>
      {
        if (kind == "silent") throw new AmSilentException(StepResult.RuntimeStop);
        if (kind == "stop") throw new AmStopException();
        throw new AmAbortException();
      });

      Assert.Equal(expected, result);
      Assert.Equal(abortThrown, Engine.Calls.Contains("ThrowAbort"));
      Assert.DoesNotContain(Engine.Calls, c => c.StartsWith("ThrowError"));
    }

    [Fact]
    public void WithoutACallbackAStepFails()
    {
      // With no callback there is no engine to report to, and the step returns Failed directly.
      Plugin.pCallback = null;

      Assert.Equal(StepResult.Failed, Run("<AMNONE />"));
    }

    [Fact]
    public void MuffleTurnsAnErrorIntoTheHostsAnswer()
    {
      Engine.ErrorAnswer = StepResult.kNormalStep;
      bool muffled = false;

      // Muffle reports the error to ThrowError and returns true, and the host's answer becomes the
      // step's result.
      StepResult result = Do((rt, args) => muffled = rt.Muffle(() => { throw new VariableNotFoundException("v"); }));

      Assert.Equal(StepResult.kNormalStep, result);
      Assert.True(muffled);
      Assert.Equal(new VariableNotFoundException("v").Code, Engine.ErrorCode);
    }
  }
}
