/*
 * Static wrappers over equality, comparison, concatenation and flag operators, plus struct resets
 * and interfaces for indexed names and a photo library service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZALRELIN.Device
{
    internal class EXT_MediaMgmt
    {
        /// <summary>
        /// String == is ordinal and case-sensitive and handles null on either side, so two nulls
        /// count as equal.
        /// </summary>
        public static bool NotEqual(string item1, string item2)
        {
            return item1 != item2;
        }

        public static bool Equal(string item1, string item2)
        {
            return item1 == item2;
        }

        /// <summary>
        /// Version == accepts nulls and otherwise compares every component, so 1.0 and 1.0.0 are
        /// not equal.
        /// </summary>
        public static bool Equal(Version value1, Version value2)
        {
            return value1 == value2;
        }
    }

    internal class DateTimeEquals
    {
        /// <summary>
        /// DateTime equality compares ticks only and ignores Kind, so a Local value and a Utc value
        /// with the same ticks compare equal.
        /// </summary>
        public static bool IsNotEqualTo(DateTime date1, DateTime date2)
        {
            return date1 != date2;
        }

        public static bool EquelTo(DateTime dateTime, DateTime dateTime_0)
        {
            return dateTime == dateTime_0;
        }
    }

    internal class DateTimeExtensions
    {
        /// <summary>
        /// Strictly later: equal times give false.
        /// </summary>
        public static bool IsLater(DateTime dateTime, DateTime dateTime_0)
        {
            return dateTime > dateTime_0;
        }
    }

    internal class StringConcatenation
    {
        /// <summary>
        /// Null parts count as empty strings, so Concat("a", null) gives "a"; a null array passed
        /// to this overload throws.
        /// </summary>
        public static string Concat(string[] parts)
        {
            return string.Concat(parts);
        }

        public static string Concat(string first, string second)
        {
            return first + second;
        }

        public static string Concat(string first, string second, string third)
        {
            return first + second + third;
        }

        public static string Concat(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }
    }

    internal class DeviceFlagsExtension
    {
        public static bool AreEqual(DeviceFlags value1, DeviceFlags value2)
        {
            return DeviceFlags.AreEqual(value1, value2);
        }

        public static DeviceFlags Or(DeviceFlags value1, DeviceFlags value2)
        {
            return DeviceFlags.Or(value1, value2);
        }

        public static DeviceFlags And(DeviceFlags value1, DeviceFlags value2)
        {
            return DeviceFlags.And(value1, value2);
        }
    }

    internal class StructHelper
    {
        /// <summary>
        /// Resetting to default zeroes every field; for Size this gives 0 by 0, the same as
        /// Size.Empty.
        /// </summary>
        public static void Reset(ref SyncStatistics value)
        {
            value = default(SyncStatistics);
        }

        public static void Reset(ref Size value)
        {
            value = default(Size);
        }
    }

    internal interface IIndexedName
    {
        int Index { get; set; }

        string Name { get; set; }
    }

    /// <summary>
    /// Disposable photo source: photos can be fetched per album, per event, or singly by Guid.
    /// </summary>
    internal interface IIPodPlatformService : IDisposable
    {
        bool Shared { get; }

        int GetCategoryCount();

        IList<PhotoAlbum.Record> GetAlbums();

        IList<PhotoEvent.Record> GetEvents();

        IList<Photo.Record> GetPhotos(PhotoAlbum album);

        IList<EventPhoto.Record> GetPhotos(PhotoEvent photoEvent);

        Photo.Record GetPhoto(Guid id);
    }
}
