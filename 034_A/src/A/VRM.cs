/*
 * Returns the runtime type handle of AssemblyProductAttribute, for use in attribute lookups.
 */
using System;
using System.Reflection;

namespace A {
  internal sealed class VRM {
    internal static System.RuntimeTypeHandle I() {
      return typeof(global::System.Reflection.AssemblyProductAttribute).TypeHandle;
    }
  }
}
