using System;

using ZALRELIN.Device;

namespace ZALRELIN.Device
{
	#region Enum
	public enum PlaylistKind
	{
		[System.Reflection.Obfuscation]
		Normal,
		/// <summary>
		/// Customer is an alias of Normal with the same value, so the two compare equal.
		/// </summary>
		[System.Reflection.Obfuscation]
		Customer = Normal,
		[System.Reflection.Obfuscation]
		Smart, 
		[System.Reflection.Obfuscation]
		Preset,
		// Names other versions' files give the members above.
		Standard = Normal, Regular = Normal, Playlist = Normal, None = Normal,
	}
	#endregion
}
