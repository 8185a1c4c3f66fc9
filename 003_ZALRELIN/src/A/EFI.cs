/*
 * Media item combining the playback, tag, cache and thumbnail contracts, with two settable strings
 * and an FFI kind.
 */
namespace A
{
	public interface EFI : IPlayableMediaInfo, ISyncItem, ICategorizedMedia, IMusicTags, IObjectIdentifiable, IMediaCache, IMediaTypeAndSize, IDeviceItem, IThumbnailSource, IEditableTitle, ITimestampedItem, IRecordTitle
	{
		string JP
		{
			get;
			set;
		}

		string BE
		{
			get;
			set;
		}

		FFI UX
		{
			get;
			set;
		}
	}
}
