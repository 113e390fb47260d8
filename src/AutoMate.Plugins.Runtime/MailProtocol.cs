/*
 * Mail transport protocols, cast from the host's integer default in Settings.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum MailProtocol
  {
    Smtp = 0,
    Webdav = 1,
    EWS = 2
  }
}
