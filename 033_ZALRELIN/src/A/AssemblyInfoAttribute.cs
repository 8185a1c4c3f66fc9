/*
 * Sets the assembly version and declares an attribute that takes a string and discards it.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("3.0.0.0")]

namespace A
{
   internal class AssemblyInfoAttribute : Attribute
   {
      public AssemblyInfoAttribute(string str)
      {
      }
   }
}
