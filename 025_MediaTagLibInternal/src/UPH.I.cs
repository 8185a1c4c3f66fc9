using dn = Syromex.Multimedia.MetaTags;

namespace MediaTagLib.Internal
{
	internal sealed class MetaTagArrayFactory
	{
		/// <summary>
		/// Each slot starts as null until the caller fills it.
		/// </summary>
		internal static dn.MetaTag[] Create(int length)
		{
			return new dn.MetaTag[length];
		}
	}
}
