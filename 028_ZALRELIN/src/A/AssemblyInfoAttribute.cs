/*
 * Declares an internal, COM-visible attribute that can be applied to any target and discards its
 * string argument.
 */
using System;
using System.Runtime.InteropServices;
namespace A {
    [ComVisibleAttribute(true)]
    [AttributeUsageAttribute(AttributeTargets.All, Inherited=false)]
    internal class AssemblyInfoAttribute : System.Attribute {
        public AssemblyInfoAttribute(string str) {
            
        }
    }
}
