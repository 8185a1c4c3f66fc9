/*
 * Resets a HandleRef passed by reference to its default, which is a zero handle with no wrapper.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class GTM {
    internal static void I(ref System.Runtime.InteropServices.HandleRef handle) {
      handle = default(System.Runtime.InteropServices.HandleRef);
    }
  }
}
