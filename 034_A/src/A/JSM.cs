using System.Windows.Forms;

namespace A {
  internal sealed class JSM {
    /// <summary>
    /// Resets the referenced value to its default.
    /// </summary>
    internal static void I(ref IQM value) {
      value = default(IQM);
    }
  }
}
