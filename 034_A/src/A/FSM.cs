/*
 * Casts an object to DRM, throwing InvalidCastException for an incompatible type.
 */
namespace A {
  internal sealed class FSM {
    internal static DRM I(object value) {
      return (DRM)value;
    }
  }
}
