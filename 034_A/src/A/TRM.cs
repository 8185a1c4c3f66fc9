/*
 * Casts an object to EventHandler; any other delegate type throws.
 */
using System;

namespace A {
  internal sealed class TRM {
    internal static System.EventHandler I(object value) {
      return (System.EventHandler)value;
    }
  }
}
