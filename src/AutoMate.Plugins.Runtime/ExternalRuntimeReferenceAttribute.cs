/*
 * Placed on an action runtime class, possibly several times, to name activity runtime types that
 * Initialize creates and attaches to it.
 */
using System;

namespace AutoMate.Plugins
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  [System.Runtime.InteropServices.ComVisible(false)]
  public sealed class ExternalRuntimeReferenceAttribute : Attribute
  {
    public ExternalRuntimeReferenceAttribute() { ActivityRuntime = null; }
    [System.Runtime.InteropServices.ComVisible(false)]
    public Type ActivityRuntime { get; set; }
  }
}
