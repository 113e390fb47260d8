/*
 * Flags that combine bitwise: RetainValue 1, CaseSensitive 2, Encrypt 4, None zero.
 */
using System;

namespace AutoMate.Plugins.Types
{
  [Flags]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum VariableOptions
  {
    None = 0,
    RetainValue = 1,
    CaseSensitive = 2,
    Encrypt = 4
  }
}
