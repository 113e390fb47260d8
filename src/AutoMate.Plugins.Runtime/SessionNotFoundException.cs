/*
 * Error code 15, formatting the given session name into R.ErrorSessionNotFound.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SessionNotFoundException : AutoMateException
  {
    public SessionNotFoundException(string name)
      : base(15, string.Format(R.ErrorSessionNotFound, name))
    {
    }
  }
}
