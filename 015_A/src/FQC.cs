/*
 * Returns a byte array's length as a native-sized unsigned integer.
 */
using System;
using System.Security.Cryptography;

namespace A
{
	internal sealed class FQC
	{
		internal static nuint I(byte[] bytes)
		{
			return checked((nuint) unchecked((ulong) bytes.Length));
		}
	}
}
