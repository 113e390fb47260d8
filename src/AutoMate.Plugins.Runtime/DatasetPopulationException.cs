/*
 * Error code 8 for both constructors: the parameterless one uses R.ErrorDataSetNotPopulated, the
 * other formats name and reason into R.ErrorDataSetPopulation.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DatasetPopulationException : AutoMateException
  {
    public DatasetPopulationException()
      : base(8, R.ErrorDataSetNotPopulated)
    {
    }

    public DatasetPopulationException(string name, string reason)
      : base(8, string.Format(R.ErrorDataSetPopulation, name, reason))
    {
    }
  }
}
