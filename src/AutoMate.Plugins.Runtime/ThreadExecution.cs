/*
 * Runs a function on a background thread while the calling thread polls every 100 ms, pumping
 * messages and raising progress by one per poll up to 80. An abort request ends the wait and
 * throws AmAbortException; an exception from the function is rethrown on the calling thread once
 * the function ends.
 */
using System;
using System.Threading;

namespace AutoMate.Plugins.Runtime
{
  public class ThreadExecution
  {
    public delegate void Function();

    public static void Execute(Function function, ActivityRuntime activityRuntime)
    {
      bool threadEnded = false;
      Exception threadException = null;

      Thread background = new Thread(delegate()
      {
        try
        {
          function();
        }
        catch (Exception ex)
        {
          threadException = ex;
        }
        finally
        {
          threadEnded = true;
        }
      });

      background.Start();
      while (!threadEnded)
      {
        Thread.Sleep(100);
        activityRuntime.PumpMessages();
        if (activityRuntime.Progress < 80)
        {
          activityRuntime.Progress++;
        }

        if (activityRuntime.IsTaskAborting)
        {
          background.Abort();
          throw new AmAbortException();
        }
      }

      if (threadException != null)
      {
        throw threadException;
      }
    }
  }
}
