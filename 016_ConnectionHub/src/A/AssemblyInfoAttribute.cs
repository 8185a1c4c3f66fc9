/*
 * Attribute whose string constructor argument is accepted but never stored.
 */
namespace A
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
