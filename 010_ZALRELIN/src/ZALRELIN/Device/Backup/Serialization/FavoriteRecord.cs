/*
 * Describes favorites as a two-level tree for serialization: FavoriteContent lists
 * FavoriteFolderRecord entries built on BaseFolderRecord, and each entry holds a
 * FavoriteItemRecord array.
 */
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region FavoriteContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class FavoriteContent
    {
        public FavoriteFolderRecord[] Folders;
    }
    #endregion

    #region FavoriteFolderRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class FavoriteFolderRecord : BaseFolderRecord
    {
        public long Id;
        public long DefaultFolderId;
        public long CoverMediaId;
        public FavoriteSubClass SubClass;
        public FavoriteItemRecord[] Items;
    }
    #endregion

    #region FavoriteItemRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class FavoriteItemRecord : DataRecord
    {
        public long Id;
        /// <summary>
        /// Besides being nested in a folder's Items array, each item stores FolderId and MediaId as
        /// plain longs, and these types keep no other link.
        /// </summary>
        public long FolderId;
        public long MediaId;
    }
    #endregion
}
