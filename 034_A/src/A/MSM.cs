/*
 * Resets a JCN passed by reference to its default value.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class MSM {
    internal static void I(ref JCN value) {
      value = default(JCN);
    }
  }
}
