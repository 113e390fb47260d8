/*
 * An interface with no members of its own that IRuntimeContext extends.
 */
namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public interface IContext
  {
  }
}
