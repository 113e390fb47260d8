/*
 * Exchange server versions; Settings casts the host's integer default to this enum.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum MailExchangeVersion
  {
    Exchange2007_SP1,
    Exchange2010,
    Exchange2010_SP1,
    Exchange2010_SP2,
    Exchange2013
  }
}
