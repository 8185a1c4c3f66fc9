/*
 * Holds one shared static IManagedBitmapData reference, which is null until assigned.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class ETM {
    internal static IManagedBitmapData I;
  }
}
