/*
 * An AutoMateException with error code 2 and R.ErrorActionNotSupported as its message.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ActionNotSupportedException : AutoMateException
  {
    public ActionNotSupportedException()
      : base(2, R.ErrorActionNotSupported)
    {
    }
  }
}
