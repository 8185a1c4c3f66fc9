using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Count of a manager's items.
    /// </summary>
    internal class StatItem : IStatItem
    {
        public StatItem()
        {
        }

        public StatItem(int count, long size)
        {
            Count = count;
        }

        public int Count { get; set; }

        public bool IsDirtied { get; set; }
    }

    /// <summary>
    /// One artist, album or genre of the library.
    /// </summary>
    internal class MusicCategory : IAudioCategory
    {
        private string title;

        public MusicCategory(int id, string title)
        {
            this.title = title;
        }

        public string Title
        {
            get { return title; }
        }
    }

    /// <summary>
    /// The artists, albums or genres of the library, in the order they were added.
    /// </summary>
    internal class MusicCategoryList : IAudioCategoryList, IEnumerable<MusicCategory>
    {
        private List<MusicCategory> list = new List<MusicCategory>();

        public int Count
        {
            get { return list.Count; }
        }

        public void Add(MusicCategory value)
        {
            list.Add(value);
        }

        public void Clear()
        {
            list.Clear();
        }

        public IEnumerator<MusicCategory> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>
    /// One media category of the library, for example its movies.
    /// </summary>
    internal class MediaCategory
    {
        public MediaCategory(MediaCategoryType categoryType)
        {
            CategoryType = categoryType;
        }

        public MediaCategoryType CategoryType { get; private set; }
    }

    /// <summary>
    /// The media categories of the library whose database category the player's database
    /// supports; Movie and HomeVideos both stand for the database's movies.
    /// </summary>
    internal class MediaCategoryList : IMediaCategoryList, IEnumerable<MediaCategory>
    {
        private static readonly MediaCategoryType[] libraryCategories = new MediaCategoryType[] {
            MediaCategoryType.Music, MediaCategoryType.Movie, MediaCategoryType.Podcast, MediaCategoryType.Audiobooks,
            MediaCategoryType.iTunesU, MediaCategoryType.MusicVideo, MediaCategoryType.TVShow, MediaCategoryType.HomeVideos };

        private List<MediaCategory> list = new List<MediaCategory>();

        public MediaCategoryList(IOSMediaManager owner)
        {
            MediaDBCategoryType supported = owner.MediaDB.GetSupportCategory();
            foreach (MediaCategoryType category in libraryCategories)
            {
                if ((supported & IOSMediaManager.CategoryToDBCategory(category)) != 0)
                    list.Add(new MediaCategory(category));
            }
        }

        public IEnumerator<MediaCategory> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>
    /// Marks of a library item that a reload keeps: taken off the device, or checked for adding.
    /// </summary>
    [Flags]
    internal enum MediaAttribute
    {
        None = 0x00,
        IsRemovedFromDevice = 0x01,
        IsCheckAddToDevice = 0x02,
    }

    /// <summary>
    /// Device information of a player.
    /// </summary>
    internal interface iPodDeviceInfo
    {
    }
}
