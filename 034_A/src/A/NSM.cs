namespace A {
  internal sealed class NSM {
    internal static EYM I;
  }
}
