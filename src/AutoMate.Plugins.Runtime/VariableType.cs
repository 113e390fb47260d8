/*
 * Variable kinds, numbered from zero: Auto, Text, Number.
 */
namespace AutoMate.Plugins.Types
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public enum VariableType
  {
    Auto,
    Text,
    Number
  }
}
