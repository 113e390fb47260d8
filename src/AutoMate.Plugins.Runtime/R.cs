/*
 * Holds the fixed texts of the plug-in runtime as constants, in groups: log lines, step errors,
 * dataset errors, subtask errors, encryption errors and session errors. Some are whole messages.
 * Others are composite format strings whose {n} placeholders take arguments in order.
 */
namespace AutoMate.Resources.Plugins
{
  /// <summary>
  /// The texts of the plug-in runtime: log lines and error messages
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class R
  {
    /// <summary>
    /// A const value is copied into each assembly that uses it when that assembly is compiled, so a
    /// change here reaches that assembly only after it is rebuilt. The tests match these texts word
    /// for word. For example, LoadTests expects "Solo: starting." here, with {0} = "Solo".
    /// </summary>
    public const string LogSingularActionStarting = "{0}: starting.";
    public const string LogSingularActionEnded = "{0}: ended.";
    /// <summary>
    /// LoadTests expects "Test action - Do: starting." from this format, with {0} = "Test action"
    /// and {1} = "Do".
    /// </summary>
    public const string LogActionStarting = "{0} - {1}: starting.";
    public const string LogActionEnded = "{0} - {1}: ended.";
    public const string LogVariableUpdating = "Updating variable '{0}'.";
    /// <summary>
    /// FlowTests filters out exactly "LogVerboseMessage: Starting loop.", so any change to this
    /// text shows up in its expected call list.
    /// </summary>
    public const string StartingLoop = "Starting loop.";

    /// <summary>
    /// Takes four arguments. The \n puts {3} on a line of its own after the rest. ErrorTests looks
    /// for the step's tagline in the written event log.
    /// </summary>
    public const string WindowsLogUnhandledError = "{0} failed on step {1}: {2}\n{3}";
    public const string ErrorUnhandledException = "An unexpected error occurred while running the step.";
    public const string ErrorActionNotSupported = "The action or activity is not supported by this plug-in.";
    public const string ErrorEvaluation = "The expression could not be evaluated: {0}";
    public const string ErrorMissingRequiredParameter = "The required parameter '{0}' is missing.";
    public const string ErrorVariableNotFound = "The variable '{0}' does not exist.";
    public const string ErrorVariableUpdate = "The variable '{0}' could not be updated.";
    public const string ErrorUserNotElevated = "This activity must be run by an administrator.";
    public const string ErrorCannotDetermineAdminStatus = "Cannot determine whether the user is an administrator.";

    public const string ErrorDataSetNotPopulated = "The dataset could not be populated.";
    public const string ErrorDataSetPopulation = "The dataset '{0}' could not be populated: {1}";
    /// <summary>
    /// These four texts start in lower case and end with a period, so they read as a sentence tail,
    /// like the {1} of ErrorDataSetPopulation, rather than as messages of their own.
    /// </summary>
    public const string ErrorDataSetUnknown = "unknown error.";
    public const string ErrorDataSetBadField = "a field is not valid.";
    public const string ErrorDataSetSizeMismatch = "the values do not match the columns.";
    public const string ErrorDataSetColumnDeclaration = "the columns are not declared correctly.";
    public const string ErrorDataSetNameInUse = "The dataset name '{0}' is already in use.";

    public const string ErrorCannotStartTask = "The task file '{0}' does not exist.";
    /// <summary>
    /// {2} is written before {1}, so the third argument appears ahead of the second in the message.
    /// </summary>
    public const string ErrorSubtaskFailed = "The subtask '{0}' failed: error {2} in '{1}'.";

    public const string ErrorDecryption = "The value could not be decrypted.";
    public const string ErrorDecryptedValueNotExpression = "The decrypted value is not a valid expression.";
    public const string ErrorPlainTextContainsBadExpression = "The decrypted text holds an expression that is not valid.";
    public const string ErrorEncryption = "The value could not be encrypted.";

    public const string ErrorSessionInUse = "The session '{0}' is already in use.";
    public const string ErrorSessionNotFound = "The session '{0}' does not exist.";
  }
}
