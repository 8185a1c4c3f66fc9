using System.Windows.Forms;

namespace A {
  internal sealed class CTM {
    /// <summary>
    /// Resets the referenced value to its default.
    /// </summary>
    internal static void I(ref EBN value) {
      value = default(EBN);
    }
  }
}
