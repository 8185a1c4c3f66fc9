/*
 * An attribute whose constructor takes one string and keeps nothing.
 */
using System;
using System.Security;

namespace A
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        { }
    }
}
