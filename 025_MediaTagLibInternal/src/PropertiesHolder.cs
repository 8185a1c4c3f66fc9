using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class PropertiesHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.Properties Value;
	}
}
