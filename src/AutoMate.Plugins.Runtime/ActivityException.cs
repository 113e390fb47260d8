/*
 * An AutoMateException carrying UnhandledErrorCode, 1, with R.ErrorUnhandledException as its
 * message.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ActivityException : AutoMateException
  {
    public const int UnhandledErrorCode = 1;

    public ActivityException()
      : base(UnhandledErrorCode, R.ErrorUnhandledException)
    {
    }
  }
}
