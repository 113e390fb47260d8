/*
 * Evaluates an expression string; DataBinder passes each raw parameter value through it.
 */
namespace AutoMate.Plugins
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public interface IRuntimeContext : IContext
  {
    string Evaluate(string expression);
  }
}
