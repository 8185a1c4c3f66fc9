/*
 * Helpers that reset a struct through ref to its default value, leaving every field zero or null,
 * plus string inequality and concatenation helpers.
 */
namespace A
{
	internal sealed class BIN
	{
		internal static void I(ref RECTF value)
		{
			value = default(RECTF);
		}
	}
	
	internal sealed class HFN
	{
		internal static void I(ref DibInfoHeader value)
		{
			value = default(DibInfoHeader);
		}
	}
	
	internal sealed class PFN
	{
		internal static void I(ref TrimSpan value)
		{
			value = default(TrimSpan);
		}
	}
	
	internal sealed class UFN
	{
		internal static void I(ref EncodeProfile value)
		{
			value = default(EncodeProfile);
		}
	}
	
	internal sealed class VFN
	{
		internal static void I(ref JCN value)
		{
			value = default(JCN);
		}
	}
	
	internal sealed class MFN
	{
		internal static bool I(string left, string right)
		{
			// Compares strings by value, and null counts as different from the empty string.
			return left != right;
		}
	}
	
	internal sealed class MIN
	{
		internal static string I(string left, string right)
		{
			// A null operand is treated as empty, so the result is never null.
			return left + right;
		}
	}
}
