/*
 * Tests the ActivityRuntime calls that steer the task, log, report progress, encrypt, and read
 * default settings, each run as the body of the test plug-in's do activity through PluginTest.Do.
 * Most assertions read what the TaskEngine callback recorded: its Calls list in call order, its
 * ErrorText after a step fails, and its Progress values. Others check values the step body copies
 * out into a local.
 */
using System.Linq;
using AutoMate.Plugins.Types;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class TaskTests : PluginTest
  {
    [Fact]
    public void EachCallThatSteersTheTaskReachesTheEngine()
    {
      // Maps the managed task name to the id that GetManagedTaskId is expected to return and
      // StartSubtaskUsingId to receive.
      Engine.ManagedTasks["nightly"] = "{42}";
      // The test assembly's own path is a file that exists, so StartTask is expected to reach the
      // engine rather than fail the way the missing path does in the next test.
      string file = typeof(TaskTests).Assembly.Location;

      StepResult result = Do((rt, args) =>
      {
        rt.ReturnFromFunction();
        rt.ReturnFromFunction("%x%", false);
        rt.GotoLabel("end");
        rt.GotoStep(3);
        rt.StartTask(file, "pw");
        rt.StartSubtask(rt.GetManagedTaskId("nightly"), "nightly", "pw");
        rt.RunInCompatibilityMode(() => rt.StopTask(StopMode.Failure, "why", 7));
        rt.ShutdownTaskService(true);
      });

      Assert.Equal(StepResult.kNormalStep, result);
      // The expected list starts at the second recorded call. RunInCompatibilityMode is expected
      // to wrap the StopTask call between Force87Compat True and Force87Compat False.
      Assert.Equal(new[]
      {
        "ReturnFromTaskFunction", "ReturnFromTaskFunctionWithExpression: %x%, False", "GotoLabel: end", "GotoStep: 3",
        "StartSubtaskUsingFile: " + file, "StartSubtaskUsingId: {42}", "Force87Compat: True", "StopTaskExecution: Failure, why, 7",
        "Force87Compat: False", "ShutdownTaskService: True"
      }, Engine.Calls.Skip(1).Take(10));
    }

    [Fact]
    public void TasksThatCannotRunAreErrorsAndCompatibilityModeEnds()
    {
      Do((rt, args) => rt.StartTask("/none/task.aml", null));
      Assert.Equal(new CannotStartTaskException("/none/task.aml").Message, Engine.ErrorText);

      Do((rt, args) => rt.StartSubtask("{0}", "gone", null));
      // The expected message carries the subtask name, its id and the Failed result cast to int.
      Assert.Equal(new SubtaskFailedException("gone", "{0}", (int)StepResult.Failed).Message, Engine.ErrorText);

      Do((rt, args) => rt.RunInCompatibilityMode(() => { throw new VariableNotFoundException("v"); }));
      // Compatibility mode is expected to be switched off again even though the body threw.
      Assert.Equal(new[] { "Force87Compat: True", "Force87Compat: False" }, Engine.Calls.Where(c => c.StartsWith("Force87Compat")));
      Assert.Equal(new VariableNotFoundException("v").Message, Engine.ErrorText);
    }

    /// <summary>
    /// Each row pairs a LogType with the engine call Log should make, the message type LogAsAction
    /// should pass, and the level written to the event log, running 2, 2, 1, 0 from Verbose to
    /// Error.
    /// </summary>
    [Theory]
    [InlineData(LogType.Verbose, "LogVerboseMessage", AutoMateLogMsgType_t.amDiagVerbose, 2)]
    [InlineData(LogType.Information, "LogInfoMessage", AutoMateLogMsgType_t.amDiagInfo, 2)]
    [InlineData(LogType.Warning, "LogWarningMessage", AutoMateLogMsgType_t.amDiagWarning, 1)]
    [InlineData(LogType.Error, "LogErrorMessage", AutoMateLogMsgType_t.amDiagError, 0)]
    public void EachLogTypeReachesItsEngineCall(LogType type, string call, AutoMateLogMsgType_t asAction, int eventLevel)
    {
      Do((rt, args) =>
      {
        rt.Log(type, "{0}!", "m");
        rt.LogAsAction(type, "m");
        rt.WriteToWindowsEventLog(type, "m");
      });

      // Log formats its arguments first, so "{0}!" with "m" reaches the engine as "m!".
      Assert.Equal(new[] { call + ": m!", "LogMessageAsAction: m, " + asAction, "WriteToWindowsEventLog: m, " + eventLevel }, Engine.Calls.Skip(1).Take(3));
    }

    [Fact]
    public void ProgressIsKeptBetweenZeroAndAHundred()
    {
      Do((rt, args) => { rt.Progress = 150; rt.Progress = -5; });

      // The four expected values are all 0 or 100, so neither 150 nor -5 is expected to reach the
      // engine as given.
      Assert.Equal(new[] { 0, 100, 0, 100 }, Engine.Progress);
    }

    [Fact]
    public void EncryptedTextComesBackWithTheActionsOrTheGivenPassphrase()
    {
      object[] read = null;

      Do((rt, args) =>
      {
        string own = rt.Encrypt("text"), given = rt.Encrypt("text", "other");
        // own and given must differ because one uses the action's CryptPassphrase and the other
        // the passphrase "other", and each must decrypt with its own passphrase.
        read = new object[] { own != "text", own != given, rt.IsEncrypted(own), rt.Decrypt(own), rt.Decrypt(given, "other") };
      });

      Assert.Equal(new object[] { true, true, true, "text", "text" }, read);
    }

    [Fact]
    public void PlainTextIsNotEncryptedAndARefusedEncryptionOrADamagedValueIsAnError()
    {
      object[] read = null;

      Do((rt, args) => read = new object[] { rt.IsEncrypted("plain"), rt.Decrypt("plain") });
      Assert.Equal(new object[] { false, "plain" }, read);

      // A value with the ENC: prefix but a body that cannot be read is expected to give a
      // DecryptionException from both Decrypt and IsEncrypted.
      Do((rt, args) => rt.Decrypt("ENC:damaged"));
      Assert.Equal(new DecryptionException().Message, Engine.ErrorText);
      // Cleared so the next assertion cannot pass on the text Decrypt left.
      Engine.ErrorText = null;
      Do((rt, args) => rt.IsEncrypted("ENC:damaged"));
      Assert.Equal(new DecryptionException().Message, Engine.ErrorText);

      // An empty passphrase is expected to be refused with an EncryptionException.
      Do((rt, args) => rt.Encrypt("text", ""));
      Assert.Equal(new EncryptionException().Message, Engine.ErrorText);
    }

    [Fact]
    public void DefaultSettingsAreReadFromTheEngine()
    {
      Engine.DefaultMailProtocolType = 2;
      Engine.DefaultMailSecurityType = 1;
      Engine.DefaultExchangeVersion = 4;
      Engine.DefaultMailServer = "mail.local";
      Engine.DefaultMailPort = 25;
      Engine.DefaultProxyType = 5;
      Engine.DefaultProxyHost = "proxy.local";
      Settings settings = null;

      Do((rt, args) => settings = rt.DefaultSettings);

      // The integer codes set above are expected to map to 2 as EWS, 1 as Explicit and 4 as
      // Exchange2013, and below 5 as HTTP.
      Assert.Equal(new object[] { MailProtocol.EWS, MailSecurity.Explicit, MailExchangeVersion.Exchange2013, "mail.local", 25 },
        new object[] { settings.Mail.Protocol, settings.Mail.Security, settings.Mail.ExchangeVersion, settings.Mail.Hostname, settings.Mail.Port });
      Assert.Equal(new object[] { Proxy.HTTP, "proxy.local" }, new object[] { settings.Proxy.Type, settings.Proxy.Hostname });

      // With no callback, DefaultSettings is expected to give null rather than fail the step.
      Plugin.pCallback = null;
      Do((rt, args) => settings = rt.DefaultSettings);
      Assert.Null(settings);
    }
  }
}
