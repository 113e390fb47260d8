/*
 * Error code 13 with R.ErrorEncryption as its message.
 */
using R = AutoMate.Resources.Plugins.R;

namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class EncryptionException : AutoMateException
  {
    public EncryptionException()
      : base(13, R.ErrorEncryption)
    {
    }
  }
}
