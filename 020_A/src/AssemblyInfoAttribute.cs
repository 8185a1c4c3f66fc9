/*
 * Declares an attribute taking one string that its constructor ignores.
 */
using System;
using MonoMac.AppKit;

namespace A
{
	class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
