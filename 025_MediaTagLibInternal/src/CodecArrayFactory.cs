using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class CodecArrayFactory
	{
		/// <summary>
		/// Elements start as null; a negative length throws OverflowException.
		/// </summary>
		internal static dn.ICodec[] Create(int length)
		{
			return new dn.ICodec[length];
		}
	}
}
