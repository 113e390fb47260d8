/*
 * Marks a class as an activity runtime and names the activity type it executes.
 */
using System;

namespace AutoMate.Plugins.Runtime
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  [System.Runtime.InteropServices.ComVisible(false)]
  public sealed class ActivityRuntimeAttribute : Attribute
  {
    public Type Executes { get; set; }
  }
}
