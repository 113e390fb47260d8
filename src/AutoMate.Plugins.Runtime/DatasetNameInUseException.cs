/*
 * Error code 9, formatting the given dataset name into R.ErrorDataSetNameInUse.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DatasetNameInUseException : AutoMateException
  {
    public DatasetNameInUseException(string name)
      : base(9, string.Format(R.ErrorDataSetNameInUse, name))
    {
    }
  }
}
