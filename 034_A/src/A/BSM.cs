/*
 * Casts an object to FileVersionInfo, throwing InvalidCastException for other types.
 */
using System.Diagnostics;

namespace A {
  internal sealed class BSM {
    internal static System.Diagnostics.FileVersionInfo I(object value) {
      return (System.Diagnostics.FileVersionInfo)value;
    }
  }
}
