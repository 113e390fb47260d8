// Stand-in for the AutoMate task engine: the host's side of IAM10ActionPluginCallback, done with
// plain data. Variables, arrays, datasets and structures are kept by name; each log line and each
// call that changes the task is recorded in Calls, progress in Progress; it prints nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AutoMate.Plugins.Types;
using Interop.AM10ActionPluginTemplate;

namespace AutoMate
{
  public class TaskEngine : IAM10ActionPluginCallback
  {
    private const string EncryptedPrefix = "ENC:";
    private const int Failed = (int)StepResult.Failed;
    private bool mInBreakLoop;

    public readonly List<string> Calls = new List<string>();
    public readonly List<int> Progress = new List<int>();
    public readonly Dictionary<string, string> Variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, int[]> Arrays = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> Structures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, Tuple<string[], string[,]>> Datasets = new Dictionary<string, Tuple<string[], string[,]>>(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> ManagedTasks = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>What ThrowError answers: the step result the task goes on with.</summary>
    public StepResult ErrorAnswer = StepResult.Failed;
    public int ErrorCode;
    public string ErrorText;

    private void Record(string call, params object[] args)
    {
      Calls.Add(args.Length == 0 ? call : call + ": " + string.Join(", ", args));
    }

    /// <summary>Replaces each %name% by the variable's value; an unknown variable is an error.</summary>
    private string Expand(string expression, out string error)
    {
      string missing = null;
      string value = Regex.Replace(expression, "%([^%]+)%", m =>
      {
        string found;
        if (Variables.TryGetValue(m.Groups[1].Value, out found)) return found;
        missing = m.Groups[1].Value;
        return m.Value;
      });
      error = missing == null ? null : "The variable '" + missing + "' does not exist.";
      return value;
    }

    private static byte[] Xor(byte[] data, string passphrase)
    {
      byte[] key = Encoding.UTF8.GetBytes(passphrase);
      for (int i = 0; i < data.Length; i++) data[i] ^= key[i % key.Length];
      return data;
    }

    public int ThrowError(int errorCode, string errorText)
    {
      ErrorCode = errorCode;
      ErrorText = errorText;
      Record("ThrowError", errorCode, errorText);
      return (int)ErrorAnswer;
    }

    public void ThrowAbort() { Record("ThrowAbort"); }

    public void LogInfoMessage(string message) { Record("LogInfoMessage", message); }
    public void LogWarningMessage(string message) { Record("LogWarningMessage", message); }
    public void LogErrorMessage(string message) { Record("LogErrorMessage", message); }
    public void LogVerboseMessage(string message) { Record("LogVerboseMessage", message); }
    public void LogMessageAsAction(string message, AutoMateLogMsgType_t type) { Record("LogMessageAsAction", message, type); }
    public void WriteToWindowsEventLog(string message, int level) { Record("WriteToWindowsEventLog", message, level); }
    public void UpdateProgress(int progress) { Progress.Add(progress); }

    public string GetAutoMateVariableValue(string expression, ref string value)
    {
      string error;
      value = Expand(expression, out error);
      return error;
    }

    public bool Evaluate(string expression, ref string errorMessage, ref string value)
    {
      value = Expand(expression, out errorMessage);
      return errorMessage == null;
    }

    public bool EvaluateIfExpression(string expression, ref string errorMessage)
    {
      return string.Equals(Expand(expression, out errorMessage), "true", StringComparison.OrdinalIgnoreCase);
    }

    public bool VariableExists(string name) { return Variables.ContainsKey(name); }

    public int UpdateVariable(string name, string value, bool evaluateValue)
    {
      string error = null;
      if (evaluateValue) value = Expand(value, out error);
      if (error != null) return Failed;
      Variables[name] = value;
      return 0;
    }

    public int CreateVariableFromAction(string name, string description, string value, VariableType type, bool retainValue, bool caseSensitive, bool encrypt, bool evaluateValue)
    {
      return Variables.ContainsKey(name) ? Failed : UpdateVariable(name, value, evaluateValue);
    }

    public int CreateArrayFromAction(string name, string description, int rows, int columns, int depth, VariableType type, bool retainValue, bool caseSensitive, bool encrypt)
    {
      Arrays[name] = new[] { rows, columns, depth };
      return 0;
    }

    public int ReDimArrayFromAction(string name, int newSize)
    {
      if (!Arrays.ContainsKey(name)) return Failed;
      Arrays[name][0] = newSize;
      return 0;
    }

    public int CreateDataset(string name, string[] columns, string[,] values)
    {
      if (Datasets.ContainsKey(name)) return 5;
      if (columns.Any(string.IsNullOrEmpty)) return 2;
      if (columns.Distinct(StringComparer.OrdinalIgnoreCase).Count() != columns.Length) return 4;
      Datasets[name] = Tuple.Create(columns, values);
      return 0;
    }

    public void CreateStructure(string name, string members) { Structures[name] = members; }

    public void CreateStructureArray(string name, string members, int dimOne, int dimTwo, int dimThree)
    {
      Structures[name] = members;
      Arrays[name] = new[] { dimOne, dimTwo, dimThree };
    }

    public int ReturnFromTaskFunction()
    {
      Record("ReturnFromTaskFunction");
      return 0;
    }

    public int ReturnFromTaskFunctionWithExpression(string expression, bool isVariableName)
    {
      Record("ReturnFromTaskFunctionWithExpression", expression, isVariableName);
      return 0;
    }

    public int GotoLabel(string label)
    {
      Record("GotoLabel", label);
      return string.IsNullOrEmpty(label) ? Failed : 1;
    }

    public int GotoStep(int stepNumber)
    {
      Record("GotoStep", stepNumber);
      return stepNumber > 0 ? 1 : Failed;
    }

    public string GetManagedTaskIdByName(string taskName)
    {
      string id;
      return ManagedTasks.TryGetValue(taskName, out id) ? id : null;
    }

    public int StartSubtaskUsingFile(string filename, string password, ref string taskWithError, ref int errorNumber)
    {
      Record("StartSubtaskUsingFile", filename);
      return 0;
    }

    public int StartSubtaskUsingId(string managedTaskId, string password, ref string taskWithError, ref int errorNumber)
    {
      Record("StartSubtaskUsingId", managedTaskId);
      if (ManagedTasks.ContainsValue(managedTaskId)) return 0;
      taskWithError = managedTaskId;
      errorNumber = Failed;
      return Failed;
    }

    public int StopTaskExecution(StopMode mode, string errorText, int errorCode)
    {
      Record("StopTaskExecution", mode, errorText, errorCode);
      return 0;
    }

    public int ShutdownTaskService(bool endRunningTasks)
    {
      Record("ShutdownTaskService", endRunningTasks);
      return 0;
    }

    public void Force87Compat(bool enable) { Record("Force87Compat", enable); }

    public void ExecuteIf(bool result) { Record("ExecuteIf", result); }

    public string SessionNameForStep(string stepType) { return stepType; }

    public void StartLoop() { Record("StartLoop"); }

    public void BreakLoop()
    {
      Record("BreakLoop");
      mInBreakLoop = true;
    }

    public bool InBreakLoopState() { return mInBreakLoop; }

    public void FinishLoop()
    {
      Record("FinishLoop");
      mInBreakLoop = false;
    }

    public bool DecryptParameter(string encrypted, ref string value, string passphrase)
    {
      if (encrypted == null || !encrypted.StartsWith(EncryptedPrefix) || string.IsNullOrEmpty(passphrase)) return false;
      try
      {
        value = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(encrypted.Substring(EncryptedPrefix.Length)), passphrase));
      }
      catch (FormatException e)
      {
        // The host reports a failure as an HRESULT, which reaches the plug-in as a COMException.
        throw new System.Runtime.InteropServices.COMException(e.Message, e.HResult);
      }
      return true;
    }

    public bool EncryptParameter(string decrypted, string passphrase, ref string value)
    {
      if (string.IsNullOrEmpty(passphrase)) return false;
      value = EncryptedPrefix + Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(decrypted), passphrase));
      return true;
    }

    public int DefaultMailProtocolType { get; set; }
    public string DefaultMailServer { get; set; }
    public int DefaultMailPort { get; set; }
    public string DefaultMailUsername { get; set; }
    public string DefaultMailPassword { get; set; }
    public string DefaultMailServerDomainName { get; set; }
    public string DefaultMailServerAuthenticationType { get; set; }
    public int DefaultMailSecurityType { get; set; }
    public string DefaultMailServerCertificate { get; set; }
    public string DefaultMailServerPassphrase { get; set; }
    public int DefaultMailServerConnectTimeout { get; set; }
    public bool DefaultMailServerDisableChunkingAndPipelining { get; set; }
    public string DefaultMailServerEmailAddress { get; set; }
    public int DefaultMailServerHTTPProtocol { get; set; }
    public int DefaultExchangeVersion { get; set; }
    public bool DefaultMailServerIgnoreServerCertificate { get; set; }
    public bool DefaultMailServerImpersonate { get; set; }
    public string DefaultMailServerUrl { get; set; }
    public bool DefaultMailServerUseAutoDiscovery { get; set; }
    public string DefaultMailServerUserAgent { get; set; }
    public int DefaultProxyType { get; set; }
    public string DefaultProxyHost { get; set; }
    public int DefaultProxyPort { get; set; }
    public string DefaultProxyUser { get; set; }
    public string DefaultProxyPassword { get; set; }
  }
}
