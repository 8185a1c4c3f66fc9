/*
 * Joins two strings with the plus operator, which treats a null operand as empty.
 */
namespace A {
  internal sealed class USM {
    internal static string I(string first, string second) {
      return first + second;
    }
  }
}
