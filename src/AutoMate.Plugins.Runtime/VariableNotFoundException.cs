/*
 * Error code 5, formatting the given variable name into R.ErrorVariableNotFound.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class VariableNotFoundException : AutoMateException
  {
    public VariableNotFoundException(string name)
      : base(5, string.Format(R.ErrorVariableNotFound, name))
    {
    }
  }
}
