/*
 * Error code 11, whose message formats task, taskWithError and errorNumber, in that order, into
 * R.ErrorSubtaskFailed.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SubtaskFailedException : AutoMateException
  {
    public SubtaskFailedException(string task, string taskWithError, int errorNumber)
      : base(11, string.Format(R.ErrorSubtaskFailed, task, taskWithError, errorNumber))
    {
    }
  }
}
