/*
 * Attribute that takes one string and keeps nothing.
 */
using System;

namespace BaseDevice
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
