using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class SynchedTextArrayFactory
	{
		internal static dn.Id3v2.SynchedText[] Create(int length)
		{
			// Slots start at the type's default value.
			return new dn.Id3v2.SynchedText[length];
		}
	}
}
