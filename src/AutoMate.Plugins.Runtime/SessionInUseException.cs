/*
 * Error code 14, formatting the given session name into R.ErrorSessionInUse.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SessionInUseException : AutoMateException
  {
    public SessionInUseException(string name)
      : base(14, string.Format(R.ErrorSessionInUse, name))
    {
    }
  }
}
