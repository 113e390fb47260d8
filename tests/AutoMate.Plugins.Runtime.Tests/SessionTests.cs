/*
 * Tests the session list that an action's runtime holds. Sessions must be disposed when removed or
 * when the plug-in cleans up. Adds and removes on many threads must lose nothing. A duplicate or
 * unknown name must become the step's error text on the engine.
 */
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class SessionTests : PluginTest
  {
    [Fact]
    public void SessionsAreDisposedWhenRemovedAndOnCleanUp()
    {
      Session kept = new Session(), removed = new Session();

      StepResult result = Do((rt, args) =>
      {
        rt.Action.Sessions.Add(args.SessionName, kept);
        rt.Action.Sessions.Add("other", removed);
        rt.Action.Sessions.Remove("other");
      }, "SESSION=\"S1\"");

      Assert.Equal(StepResult.kNormalStep, result);
      Assert.True(removed.Disposed);
      Assert.False(kept.Disposed);
      Plugin.CleanUp("amtest");
      Assert.True(kept.Disposed);
      // CleanUp is given the name in lower case, yet the action's runtime, looked up as AMTEST, is
      // expected to no longer list S1.
      Assert.False(Plugin.mRuntimes[Plugin.Info.GetAction("AMTEST")].Sessions.Contains("S1"));
    }

    [Fact]
    public void SessionsAddedAndRemovedOnManyThreadsAreAllKept()
    {
      SessionList sessions = new SessionList();

      System.Threading.Tasks.Parallel.For(0, 20000, i =>
      {
        sessions.Add("S" + i, null);
        sessions.Add("T" + i, null);
        sessions.Remove("T" + i);
      });

      // Each of the 20000 iterations leaves only its S name behind, so the count is 20000 only if
      // no add or remove was lost.
      Assert.Equal(20000, System.Linq.Enumerable.Count(sessions));
    }

    [Fact]
    public void ADuplicateOrUnknownSessionIsAnError()
    {
      Do((rt, args) => { rt.Action.Sessions.Add("S1", null); rt.Action.Sessions.Add("S1", null); });
      Assert.Equal(new SessionInUseException("S1").Message, Engine.ErrorText);

      Do((rt, args) => rt.Action.Sessions.Remove("none"));
      Assert.Equal(new SessionNotFoundException("none").Message, Engine.ErrorText);

      // Clearing the error text first means the last assertion can pass only on the text the
      // indexer read leaves, not on the text from the step before.
      Engine.ErrorText = null;
      Do((rt, args) => { object session = rt.Action.Sessions["none"]; });
      Assert.Equal(new SessionNotFoundException("none").Message, Engine.ErrorText);
    }
  }
}
