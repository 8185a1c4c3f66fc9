// Stands in for the MonoMac library's registration attributes (MonoMac.Foundation) and the
// binding-definition attributes its generator reads.
using System;

namespace MonoMac.Foundation
{
	/// <summary>The Objective-C class name of a type; IsWrapper marks a binding of an existing class.</summary>
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name, bool isWrapper)
		{
			Name = name;
			IsWrapper = isWrapper;
		}

		public string Name { get; private set; }

		public bool IsWrapper { get; private set; }
	}

	/// <summary>The selector under which a method answers messages.</summary>
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; private set; }
	}

	/// <summary>A protocol model: a subclass registers only the methods it overrides.</summary>
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public class ModelAttribute : Attribute
	{
	}
}
