using System;

namespace ZALRELIN.Device
{
    public static class MediaTypeHelper
    {
        /// <summary>
        /// The kind of media a MIME type names by its top-level type: image, audio, video or
        /// text (a vCard is a contact card); anything else is Unknown.
        /// </summary>
        public static MediaType MediaTypeByMimeType(string mimeType)
        {
            if (string.IsNullOrEmpty(mimeType))
                return MediaType.Unknown;
            mimeType = mimeType.Trim().ToLowerInvariant();
            if (mimeType.EndsWith("vcard"))
                return MediaType.vCard;
            if (mimeType.StartsWith("image/"))
                return MediaType.Image;
            if (mimeType.StartsWith("audio/"))
                return MediaType.Audio;
            if (mimeType.StartsWith("video/"))
                return MediaType.Video;
            if (mimeType.StartsWith("text/"))
                return MediaType.Text;
            return MediaType.Unknown;
        }

        public static MediaType MediaTypeByExtension(string extension)
        {
            return MediaTypeByMimeType(ZALRELIN.Common.MimeTypes.MimeTypeByExtension(extension));
        }

        public static MediaType MediaTypeByFileName(string fileName)
        {
            return MediaTypeByMimeType(ZALRELIN.Common.MimeTypes.MimeTypeByFileName(fileName));
        }
    }
}
