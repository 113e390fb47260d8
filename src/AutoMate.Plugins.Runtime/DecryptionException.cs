/*
 * Error code 12; the parameterless constructor passes R.ErrorDecryption to the one that takes any
 * message.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DecryptionException : AutoMateException
  {
    public DecryptionException()
      : this(R.ErrorDecryption)
    {
    }

    public DecryptionException(string message)
      : base(12, message)
    {
    }
  }
}
