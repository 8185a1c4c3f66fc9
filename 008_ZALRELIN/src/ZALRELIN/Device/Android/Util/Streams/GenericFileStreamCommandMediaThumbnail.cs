/*
 * A read command that fetches a media thumbnail into a local file. It keeps the base class copy
 * flow and only overrides CreateLocalWrite, so the local end is a GenericFileStream opened from
 * the media id, path, media type and desired size.
 */
using ZALRELIN.Device.Android.Protocols.Packets;
using Size = System.Drawing.Size;

namespace ZALRELIN.Device.Android.Util.Streams
{
	internal class GenericFileStreamCommandMediaThumbnail : GenericFileStreamCommandRead
	{
		private int iMediaID;
		private MediaType mediaType;
		private Size desiredThumbnailSize;

		#region Construction
		public GenericFileStreamCommandMediaThumbnail(ICancelObject cancelProvider, int mediaId, string localFilePath, VirtualFileReadStream fileReader, MediaType mediaType, Size size, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, localFilePath, fileReader, dispatcher, tag)
		{
			iMediaID = mediaId;
			this.mediaType = mediaType;
			desiredThumbnailSize = size;
		}
		#endregion

		internal override GenericFileStream CreateLocalWrite()
		{
			return GenericFileStream.Create(CancelProvider, iMediaID, localFilePath, mediaType, desiredThumbnailSize);
		}
	}
}
