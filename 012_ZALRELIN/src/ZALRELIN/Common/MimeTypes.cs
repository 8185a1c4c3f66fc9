using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// MIME types of the files a phone holds, looked up by extension (with or without its dot),
    /// by file name or by uniform type identifier; an unknown one gives an empty string.
    /// </summary>
    public static class MimeTypes
    {
        private static readonly string[,] Types = new string[,]
        {
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" },
            { "bmp", "image/bmp" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" }, { "heic", "image/heic" },
            { "heif", "image/heif" }, { "mp3", "audio/mpeg" }, { "m4a", "audio/mp4" }, { "aac", "audio/aac" },
            { "wav", "audio/wav" }, { "amr", "audio/amr" }, { "caf", "audio/x-caf" }, { "wma", "audio/x-ms-wma" },
            { "m4r", "audio/x-m4r" }, { "ogg", "audio/ogg" }, { "mp4", "video/mp4" }, { "m4v", "video/x-m4v" },
            { "mov", "video/quicktime" }, { "3gp", "video/3gpp" }, { "avi", "video/x-msvideo" }, { "wmv", "video/x-ms-wmv" },
            { "txt", "text/plain" }, { "vcf", "text/x-vcard" }, { "ics", "text/calendar" }, { "html", "text/html" },
            { "pdf", "application/pdf" }, { "zip", "application/zip" },
        };

        private static readonly Dictionary<string, string> UTITypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "public.jpeg", "image/jpeg" }, { "public.png", "image/png" }, { "com.compuserve.gif", "image/gif" },
            { "public.tiff", "image/tiff" }, { "public.heic", "image/heic" }, { "com.apple.quicktime-movie", "video/quicktime" },
            { "public.mpeg-4", "video/mp4" }, { "public.mp3", "audio/mpeg" }, { "public.mpeg-4-audio", "audio/mp4" },
            { "com.adobe.pdf", "application/pdf" }, { "public.plain-text", "text/plain" }, { "public.vcard", "text/x-vcard" },
        };

        public static string MimeTypeByExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return string.Empty;
            extension = extension.TrimStart('.');
            for (int i = 0; i < Types.GetLength(0); i++)
            {
                if (string.Equals(Types[i, 0], extension, StringComparison.OrdinalIgnoreCase))
                    return Types[i, 1];
            }
            return string.Empty;
        }

        public static string MimeTypeByFileName(string fileName)
        {
            return MimeTypeByExtension(System.IO.Path.GetExtension(fileName));
        }

        /// <summary>
        /// The extension (without its dot) of the first file type with this MIME type.
        /// </summary>
        public static string ExtensionByMimeType(string mimeType)
        {
            for (int i = 0; i < Types.GetLength(0); i++)
            {
                if (string.Equals(Types[i, 1], mimeType, StringComparison.OrdinalIgnoreCase))
                    return Types[i, 0];
            }
            return string.Empty;
        }

        public static string FromUTIType(string utiType)
        {
            string mimeType;
            if (utiType != null && UTITypes.TryGetValue(utiType, out mimeType))
                return mimeType;
            return string.Empty;
        }

        public static MediaType MediaTypeByMimeType(string mimeType)
        {
            return MediaTypeHelper.MediaTypeByMimeType(mimeType);
        }
    }
}
