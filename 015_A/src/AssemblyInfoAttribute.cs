/*
 * Attribute taking one string whose constructor neither stores nor uses it.
 */
using System;

namespace A;

internal class AssemblyInfoAttribute : Attribute
{
	public AssemblyInfoAttribute(string str)
	{
	}
}
