/*
 * Holds one shared static IEngineFileProvider reference, which is null until assigned.
 */
using System.Windows.Forms;

namespace A {
  internal sealed class YSM {
    internal static IEngineFileProvider I;
  }
}
