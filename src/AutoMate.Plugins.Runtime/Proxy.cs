/*
 * Proxy kinds numbered from one; Settings casts the host's integer to this enum.
 */
namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum Proxy
  {
    None = 1,
    Socks4 = 2,
    Socks4A = 3,
    Socks5 = 4,
    HTTP = 5
  }
}
