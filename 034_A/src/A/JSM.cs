/*
 * Resets an EncodeClipTime passed by reference to its default value.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class JSM {
    internal static void I(ref EncodeClipTime value) {
      value = default(EncodeClipTime);
    }
  }
}
