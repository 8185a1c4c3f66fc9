/*
 * Resets a RECTF passed by reference to its default value.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class CTM {
    internal static void I(ref RECTF value) {
      value = default(RECTF);
    }
  }
}
