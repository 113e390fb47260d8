/*
 * HTTP scheme for mail servers, cast from the host's integer default.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum MailHttpProtocol
  {
    Https = 0,
    Http = 1
  }
}
