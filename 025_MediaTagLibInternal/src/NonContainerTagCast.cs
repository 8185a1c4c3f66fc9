using dn = TagLib.NonContainer;

namespace MediaTagLib.Internal
{
	internal sealed class NonContainerTagCast
	{
		/// <summary>
		/// Null when the object is not a non-container Tag.
		/// </summary>
		internal static dn.Tag From(object value)
		{
			return value as dn.Tag;
		}
	}
}
