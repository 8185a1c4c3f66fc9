namespace A {
  internal sealed class ISM {
    internal static XIL I;
  }
}
