/*
 * Attribute that marks a class as an action runtime and names the action type it executes.
 */
using System;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ActionRuntimeAttribute : Attribute
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    public Type Executes { get; set; }
  }
}
