using System;
using System.Collections.Generic;
using System.Linq;
using AutoMate;
using Interop.AM10ActionPluginTemplate;

namespace SamplePlugin
{
  /// <summary>
  /// Does the host's part: creates the plug-in, hands it the task engine, and runs each line
  /// of standard input as one step, printing what came back and what the engine recorded
  /// </summary>
  public static class Program
  {
    public static void Main()
    {
      TaskEngine engine = new TaskEngine();
      SamplePlugin plugin = new SamplePlugin();
      plugin.pCallback = engine;
      plugin.Initialize("AMSAMPLE");

      string line;
      while ((line = Console.ReadLine()) != null)
      {
        int seen = engine.Calls.Count;
        int code;
        string text;
        StepResult result = plugin.Execute(line, out code, out text);
        Console.WriteLine("{0}\n  => {1}, error {2}: {3}", line, result, code, text);
        foreach (string call in engine.Calls.Skip(seen))
          Console.WriteLine("  " + call);
        foreach (KeyValuePair<string, string> variable in engine.Variables)
          Console.WriteLine("  %{0}% = {1}", variable.Key, variable.Value);
      }
    }
  }
}
