using System.Windows.Forms;

namespace A {
  internal sealed class DSM {
    /// <summary>
    /// Direct cast; a wrong type throws InvalidCastException.
    /// </summary>
    internal static DQM I(object value) {
      return (DQM)value;
    }
  }
}
