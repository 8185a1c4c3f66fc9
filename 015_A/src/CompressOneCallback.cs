/*
 * Delegate reporting a compressed size together with the resulting Image.
 */
#define TRACE
using System.Drawing;

namespace A
{
	public delegate void CompressOneCallback(long compressedSize, Image compressedImg);
}
