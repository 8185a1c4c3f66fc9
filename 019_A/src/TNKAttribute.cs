namespace A
{
	/// <summary>The obfuscator's mark on this assembly's extension classes and methods; it does nothing.</summary>
	[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method)]
	internal sealed class TNKAttribute : System.Attribute
	{
	}
}
