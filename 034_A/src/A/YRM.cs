/*
 * Returns the runtime type handle of AssemblyCompanyAttribute, for use in attribute lookups.
 */
using System;
using System.Reflection;

namespace A {
  internal sealed class YRM {
    internal static System.RuntimeTypeHandle I() {
      return typeof(AssemblyCompanyAttribute).TypeHandle;
    }
  }
}
