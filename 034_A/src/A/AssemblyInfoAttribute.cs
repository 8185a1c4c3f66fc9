/*
 * Declares an attribute whose constructor takes a string and keeps none of it.
 */
using System;

namespace A
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
