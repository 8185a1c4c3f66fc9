/*
 * Resets a BEN passed by reference to its default value.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class BTM {
    internal static void I(ref BEN value) {
      value = default(BEN);
    }
  }
}
