/*
 * Reads a named step parameter as a string; DataBinder implements it.
 */
namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public interface IDataBinder
  {
    string GetString(string name);
  }
}
