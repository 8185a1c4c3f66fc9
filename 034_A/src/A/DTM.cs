namespace A {
  internal sealed class DTM {
    internal static BVM I;
  }
}
