/*
 * Resets an EncodeProfile passed by reference to its default value.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class LSM {
    internal static void I(ref EncodeProfile value) {
      value = default(EncodeProfile);
    }
  }
}
