/*
 * Mail connection security modes, cast from the host's integer default.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum MailSecurity
  {
    None = 0,
    Explicit = 1,
    Implicit = 2
  }
}
