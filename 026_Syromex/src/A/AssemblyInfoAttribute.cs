/*
 * Declares an attribute that accepts a string argument and discards it.
 */
using System;
using System.Runtime.CompilerServices;

namespace A
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
