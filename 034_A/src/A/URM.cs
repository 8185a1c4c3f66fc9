/*
 * Casts an object to ThreadExceptionEventHandler; an incompatible type throws.
 */
using System.Threading;

namespace A {
  internal sealed class URM {
    internal static System.Threading.ThreadExceptionEventHandler I(object value) {
      return (System.Threading.ThreadExceptionEventHandler)value;
    }
  }
}
