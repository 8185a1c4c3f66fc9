/*
 * Twelve more sealed holder classes, each with one internal static field Value, give the whole
 * assembly shared access to a single media-info object, stream, tag file, dictionary, list or
 * native library. The fields start as null and are not locked. Storing a disposable object such as
 * a FileStream or TagLib.File here does not close it, so whoever stores the object still owns its
 * disposal.
 */
using System.Collections.Generic;
namespace A
{
    internal sealed class MediaInfoHolder
    {
        internal static Syromex.Multimedia.MediaInfo.IRemoteMediaInfo Value;
    }

    internal sealed class ContextHolder
    {
        internal static IMediaFileInfo Value;
    }

    internal sealed class FileStreamHolder
    {
        internal static System.IO.FileStream Value;
    }

    internal sealed class ComponentHolder
    {
        internal static ZKK Value;
    }

    internal sealed class MemoryStreamHolder
    {
        internal static System.IO.MemoryStream Value;
    }

    internal sealed class MetaFileHolder
    {
        /// <summary>
        /// TagLib.File comes from the TagLib# library and holds the tag data of one opened media
        /// file.
        /// </summary>
        internal static TagLib.File Value;
    }

    internal sealed class StringArrayHolder
    {
        internal static string[] Value;
    }

    internal sealed class DictionaryListHolder
    {
        internal static List<Dictionary<string, object>> Value;
    }

    internal sealed class NativeLibraryHolder
    {
        /// <summary>
        /// A COM interface type, so the stored object is a runtime-callable wrapper that every
        /// reader shares.
        /// </summary>
        internal static INativeLibrary Value;
    }

    internal sealed class EntryHolder
    {
        internal static LNG Value;
    }

    internal sealed class DictionaryHolder
    {
        internal static Dictionary<string, object> Value;
    }

    internal sealed class HelperHolder
    {
        internal static ING Value;
    }
}
