/*
 * Casts an object to AssemblyCompanyAttribute, throwing for any other type.
 */
using System.Reflection;

namespace A {
  internal sealed class ZRM {
    internal static System.Reflection.AssemblyCompanyAttribute I(object value) {
      return (System.Reflection.AssemblyCompanyAttribute)value;
    }
  }
}
