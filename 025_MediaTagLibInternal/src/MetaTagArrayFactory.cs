using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class MetaTagArrayFactory
	{
		/// <summary>
		/// Each slot starts as null until the caller fills it.
		/// </summary>
		internal static dn.Tag[] Create(int length)
		{
			return new dn.Tag[length];
		}
	}
}
