/*
 * Marker attribute with no members, for classes, methods and assemblies.
 */
using System;

namespace A {
	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly)]
	public sealed class NNB : Attribute
	{
		public NNB()
		{
		}
	}
}
