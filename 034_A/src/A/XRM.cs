/*
 * Casts an object to AssemblyProductAttribute, throwing for any other type.
 */
using System.Reflection;

namespace A {
  internal sealed class XRM {
    internal static System.Reflection.AssemblyProductAttribute I(object value) {
      return (System.Reflection.AssemblyProductAttribute)value;
    }
  }
}
