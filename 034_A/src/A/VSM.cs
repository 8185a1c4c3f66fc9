/*
 * Concatenates the string forms of two objects; a null object adds nothing.
 */
namespace A {
  internal sealed class VSM {
    internal static string I(object first, object second) {
      return string.Concat(first, second);
    }
  }
}
