/*
 * Error code 3, with the given error text formatted into R.ErrorEvaluation.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class EvaluationException : AutoMateException
  {
    public EvaluationException(string error)
      : base(3, string.Format(R.ErrorEvaluation, error))
    {
    }
  }
}
