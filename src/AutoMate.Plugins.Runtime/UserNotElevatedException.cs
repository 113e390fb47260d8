/*
 * Error code 7; without arguments it uses R.ErrorUserNotElevated, otherwise the message given.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class UserNotElevatedException : AutoMateException
  {
    public UserNotElevatedException()
      : this(R.ErrorUserNotElevated)
    {
    }

    public UserNotElevatedException(string message)
      : base(7, message)
    {
    }
  }
}
