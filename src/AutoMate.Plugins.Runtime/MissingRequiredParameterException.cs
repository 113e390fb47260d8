/*
 * Error code 4, naming the missing parameter in R.ErrorMissingRequiredParameter.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class MissingRequiredParameterException : AutoMateException
  {
    public MissingRequiredParameterException(string name)
      : base(4, string.Format(R.ErrorMissingRequiredParameter, name))
    {
    }
  }
}
