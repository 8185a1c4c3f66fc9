/*
 * Returns the object as an Exception, or null for any other value.
 */
using System;

namespace A {
  internal sealed class JTM {
    internal static System.Exception I(object value) {
      return value as System.Exception;
    }
  }
}
