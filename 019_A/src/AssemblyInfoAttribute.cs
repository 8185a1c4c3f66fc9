/*
 * Marker attribute whose single string argument is accepted and discarded.
 */
using System;

namespace A
{
	internal class   AssemblyInfoAttribute :Attribute
	{
		public   AssemblyInfoAttribute(string str)
		{
		}
	}
}
