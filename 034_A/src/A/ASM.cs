/*
 * Compares two strings with the string equality operator; two nulls compare equal.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class ASM {
    internal static bool I(string left, string right) {
      return left == right;
    }
  }
}
