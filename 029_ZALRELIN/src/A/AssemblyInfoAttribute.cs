/*
 * Tags the assembly with a string through an attribute whose constructor discards it.
 */
using System;
using System.Runtime.CompilerServices;
using A;


[assembly: AssemblyInfoAttribute("SymbianDevice")]

namespace A
{
	class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
