/*
 * Action runtime with no additions, created for actions that lack an attributed runtime.
 */
using Interop.AM10ActionPluginTemplate;

namespace AutoMate.Plugins.Runtime
{
  public class GenericActionRuntime : ActionRuntime
  {
  }
}
