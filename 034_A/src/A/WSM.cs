/*
 * Holds one shared static NZM field, which starts at its type's default value.
 */
namespace A {
  internal sealed class WSM {
    internal static NZM I;
  }
}
