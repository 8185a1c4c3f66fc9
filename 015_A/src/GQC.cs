/*
 * Holds the byte array BQC returns when an assembly lacks a usable public key token.
 */
#define TRACE
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security;

namespace A
{
	internal sealed class GQC
	{
		internal static byte[] I;
	}
}
