/*
 * Error code 6, formatting the given variable name into R.ErrorVariableUpdate.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class VariableUpdateException : AutoMateException
  {
    public VariableUpdateException(string name)
      : base(6, string.Format(R.ErrorVariableUpdate, name))
    {
    }
  }
}
