/*
 * Small helpers that count and allocate arrays, plus a disposable interface for reading playlists,
 * tracks, artwork and folders from a device library.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Each Count casts Length to uint, so a null array throws NullReferenceException instead of
    /// giving 0.
    /// </summary>
    internal static class ArrayExtension
    {
        public static uint Count(MediaFileRecord[] retVal)
        {
            return (uint)retVal.Length;
        }
    }

    internal static class ArrayEx
    {
        public static uint Count(object[] items)
        {
            return (uint)items.Length;
        }
    }

    internal static class ExtensionRules
    {
        public static uint Count(string[] array)
        {
            return (uint)array.Length;
        }

        public static uint Count(byte[] array)
        {
            return (uint)array.Length;
        }

        /// <summary>
        /// The allocators pass count straight to the array constructor, so a negative count throws
        /// OverflowException.
        /// </summary>
        public static byte[] NewByteArray(int count)
        {
            return new byte[count];
        }

        public static MediaFileRecord[] NewMediaFileRecordArray(int count)
        {
            return new MediaFileRecord[count];
        }

        public static string[] NewStringArray(int count)
        {
            return new string[count];
        }

        public static char[] NewCharArray(int count)
        {
            return new char[count];
        }

        public static SQLiteParameter[] NewParameterArray(int count)
        {
            return new SQLiteParameter[count];
        }
    }

    /// <summary>
    /// Implementations are disposable, so whoever obtains one must dispose it. Tracks can be listed
    /// for the whole library or for one playlist row.
    /// </summary>
    internal interface ITunesDeviceDataSource : IDisposable
    {
        bool Shared { get; }

        int GetCategoryCount();

        IList<LibraryPlaylist> GetPlaylists();

        IList<LibraryTrack> GetTracks();

        IList<LibraryTrack> GetTracks(PlaylistRow playlist);

        IList<LibraryArtwork> GetArtwork(TrackRow track, string format);

        IList<string> GetFolders();
    }

    internal class GuidExtension
    {
        /// <summary>
        /// Guid == compares all 128 bits by value.
        /// </summary>
        public static bool Equal(Guid item1, Guid item2)
        {
            return item1 == item2;
        }
    }
}
