/*
 * Error code 10, whose message is R.ErrorCannotStartTask formatted with the given file name.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class CannotStartTaskException : AutoMateException
  {
    public CannotStartTaskException(string filename)
      : base(10, string.Format(R.ErrorCannotStartTask, filename))
    {
    }
  }
}
