using System;

namespace AutoMate.Plugins
{
  /// <summary>
  /// An error of a plug-in that is handed to the task engine with its code and message
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AutoMateException : Exception
  {
    public AutoMateException(int code, string message)
      : base(message)
    {
      Code = code;
    }

    public int Code { get; private set; }
  }
}
