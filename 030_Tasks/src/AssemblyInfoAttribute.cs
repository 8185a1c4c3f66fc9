/*
 * Declares an attribute whose constructor takes one string and keeps nothing.
 */
namespace Tasks {
    using System;

    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }
}
