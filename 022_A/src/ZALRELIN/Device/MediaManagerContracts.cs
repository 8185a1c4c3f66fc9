using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A media manager that keeps playlists (part 022's and part 023's music managers).
    /// </summary>
    public interface IPlaylistManager
    {
    }

    /// <summary>
    /// A media manager that groups its media in artist, album and genre categories.
    /// </summary>
    public interface IMediaCategoryManager
    {
    }

    /// <summary>
    /// A manager that counts its items and their size (its StatItem).
    /// </summary>
    public interface IStatisticsManager
    {
    }

    /// <summary>
    /// The playable media of a media library, by position or by id.
    /// </summary>
    public interface IPlayableMediaList
    {
        IPlayableMedia Find(object id);

        bool Contains(IPlayableMedia value);

        void Clear();

        bool Remove(IPlayableMedia value);

        void RemoveAt(int index);

        IPlayableMedia this[int index] { get; }
    }
}

namespace WUL.Localization
{
    /// <summary>
    /// Texts shown to the user, by key. No translation table is loaded here, so the text is the
    /// English one each caller passes with its key.
    /// </summary>
    public static class ML
    {
        public static string GetText(string key, string defaultText)
        {
            return defaultText;
        }
    }
}
