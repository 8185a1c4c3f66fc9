/*
 * Returns the object as IDisposable, or null when it is null or not disposable.
 */
using System;
using System.Windows.Forms;

namespace A {
  internal sealed class GSM {
    internal static System.IDisposable I(object value) {
      return value as System.IDisposable;
    }
  }
}
