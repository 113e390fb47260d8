// Stand-in for the AutoMate host's COM interop assembly (Interop.AM10ActionPluginTemplate):
// the types the library uses to talk to the AutoMate task engine, with the members it calls.
using AutoMate.Plugins.Types;

namespace Interop.AM10ActionPluginTemplate
{
  public enum StepResult
  {
    False = 0,
    kNormalStep = 1,
    Failed,
    RuntimeStop,
    RuntimeAbort
  }

  public enum AutoMateLogMsgType_t
  {
    amDiagInfo,
    amDiagWarning,
    amDiagError,
    amDiagVerbose
  }

  public interface IAmlParam
  {
  }

  public interface IAM10VariableEngine
  {
  }

  public interface IAM10Actions
  {
    void Initialize(string actionName);
    void Abort();
    void CleanUp(string ActionName);
    StepResult Execute(string strTagline, out int iErrorCode, out string strErrorText);
    object pCallback { get; set; }
    object AutoMateVariableEngineIntf { get; set; }
    void Reset();
    void Pause();
    void Resume();
    string GetIfActions();
    string GetLoopActions();
  }

  public interface IAM10ActionPluginCallback
  {
    int ThrowError(int errorCode, string errorText);
    void ThrowAbort();

    void LogInfoMessage(string message);
    void LogWarningMessage(string message);
    void LogErrorMessage(string message);
    void LogVerboseMessage(string message);
    void LogMessageAsAction(string message, AutoMateLogMsgType_t type);
    void WriteToWindowsEventLog(string message, int level);
    void UpdateProgress(int progress);

    string GetAutoMateVariableValue(string expression, ref string value);
    bool Evaluate(string expression, ref string errorMessage, ref string value);
    bool EvaluateIfExpression(string expression, ref string errorMessage);
    bool VariableExists(string name);
    int UpdateVariable(string name, string value, bool evaluateValue);
    int CreateVariableFromAction(string name, string description, string value, VariableType type, bool retainValue, bool caseSensitive, bool encrypt, bool evaluateValue);
    int CreateArrayFromAction(string name, string description, int rows, int columns, int depth, VariableType type, bool retainValue, bool caseSensitive, bool encrypt);
    int ReDimArrayFromAction(string name, int newSize);
    int CreateDataset(string name, string[] columns, string[,] values);
    void CreateStructure(string name, string members);
    void CreateStructureArray(string name, string members, int dimOne, int dimTwo, int dimThree);

    int ReturnFromTaskFunction();
    int ReturnFromTaskFunctionWithExpression(string expression, bool isVariableName);
    int GotoLabel(string label);
    int GotoStep(int stepNumber);
    string GetManagedTaskIdByName(string taskName);
    int StartSubtaskUsingFile(string filename, string password, ref string taskWithError, ref int errorNumber);
    int StartSubtaskUsingId(string managedTaskId, string password, ref string taskWithError, ref int errorNumber);
    int StopTaskExecution(StopMode mode, string errorText, int errorCode);
    int ShutdownTaskService(bool endRunningTasks);
    void Force87Compat(bool enable);

    void ExecuteIf(bool result);
    string SessionNameForStep(string stepType);
    void StartLoop();
    void BreakLoop();
    bool InBreakLoopState();
    void FinishLoop();

    bool DecryptParameter(string encrypted, ref string value, string passphrase);
    bool EncryptParameter(string decrypted, string passphrase, ref string value);

    int DefaultMailProtocolType { get; }
    string DefaultMailServer { get; }
    int DefaultMailPort { get; }
    string DefaultMailUsername { get; }
    string DefaultMailPassword { get; }
    string DefaultMailServerDomainName { get; }
    string DefaultMailServerAuthenticationType { get; }
    int DefaultMailSecurityType { get; }
    string DefaultMailServerCertificate { get; }
    string DefaultMailServerPassphrase { get; }
    int DefaultMailServerConnectTimeout { get; }
    bool DefaultMailServerDisableChunkingAndPipelining { get; }
    string DefaultMailServerEmailAddress { get; }
    int DefaultMailServerHTTPProtocol { get; }
    int DefaultExchangeVersion { get; }
    bool DefaultMailServerIgnoreServerCertificate { get; }
    bool DefaultMailServerImpersonate { get; }
    string DefaultMailServerUrl { get; }
    bool DefaultMailServerUseAutoDiscovery { get; }
    string DefaultMailServerUserAgent { get; }
    int DefaultProxyType { get; }
    string DefaultProxyHost { get; }
    int DefaultProxyPort { get; }
    string DefaultProxyUser { get; }
    string DefaultProxyPassword { get; }
  }
}
