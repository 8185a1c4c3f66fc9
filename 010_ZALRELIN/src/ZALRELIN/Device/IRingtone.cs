namespace ZALRELIN.Device
{
	/// <summary>
	/// A ringtone of a device: a playable media file with its tags, found by its object id.
	/// </summary>
	public interface IRingtone : IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IBaseMetaInfo, IObjectIdKeyDataItem, IMobileItemSync
	{
		RingtoneType Type { get; }

		new long Size { get; }
	}
}
