/*
 * Defines playlist data for serialization: PlaylistContent holds PlaylistRecord entries, and each
 * entry carries ordering values, flags, two raw byte arrays and its own PlaylistItemRecord list.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region PlaylistContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class PlaylistContent
    {
        public PlaylistRecord[] Playlists;
    }
    #endregion

    #region PlaylistRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class PlaylistRecord : DataRecord
    {
        public long Id;
        public string Title;
        public PlaylistKind Kind;
        public MediaFolderCategory category;
        public long ParentId;
        public int PlayOrder;
        public bool IsSmart;
        public bool IsFolder;
        public bool Shuffled;
        public bool Reversed;
        public bool ShuffleItems;
        /// <summary>
        /// SmartCriteria and SmartInfo are kept as raw byte arrays, and nothing in these types
        /// reads their contents.
        /// </summary>
        public byte[] SmartCriteria;
        public byte[] SmartInfo;
        [DefaultValue(typeof(DateTime), "")]
        public DateTime AddedTime;
        [DefaultValue(typeof(DateTime), "")]
        public DateTime ModifiedTime;
        public PlaylistItemRecord[] Items;
    }
    #endregion

    #region PlaylistItemRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class PlaylistItemRecord : DataRecord
    {
        public long Id;
        public long MediaId;
        /// <summary>
        /// Order is an int stored on each item, separate from the item's position in the Items
        /// array.
        /// </summary>
        public int Order;
    }
    #endregion
}
