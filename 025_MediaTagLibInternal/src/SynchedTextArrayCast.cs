using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class SynchedTextArrayCast
	{
		/// <summary>
		/// Unlike the "as" casts here, a direct cast throws InvalidCastException on a wrong type;
		/// null passes through as null.
		/// </summary>
		internal static dn.Id3v2.SynchedText[] From(object value)
		{
			return (dn.Id3v2.SynchedText[])value;
		}
	}
}
