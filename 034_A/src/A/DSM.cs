/*
 * Casts an object to IRemoteMediaConverter, throwing if it does not implement it.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class DSM {
    internal static IRemoteMediaConverter I(object value) {
      return (IRemoteMediaConverter)value;
    }
  }
}
