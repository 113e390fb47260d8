/*
 * Flags for an activity's Traits: None is zero, Elevated is one.
 */
using System;

namespace AutoMate.Plugins
{
  [Flags]
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum ActivityTraits
  {
    None = 0,
    Elevated = 1
  }
}
