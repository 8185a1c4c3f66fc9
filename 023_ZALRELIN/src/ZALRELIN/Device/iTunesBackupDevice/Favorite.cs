/*
 * Represents one favourite album of a backup, with a record holding its album id, default folder
 * id and title, an attribute set, and the list of its photo entries. FavoriteFolders builds one
 * for each qualifying virtual album during its load, through the IAlbumInfo constructor. Its Add
 * method builds one through the name constructor. In both cases the favourite gets FavoriteFolders
 * as its parent, so database lookups go back through it. Saving throws NotSupportedException.
 * Assign(int) changes the id, and ResetNewAdded clears the Added flag.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;

    internal class Favorite : DataItem<Favorite.ItemRecord>, IFavoriteFolder, IMobileItemSync, IObjectIdKeyDataItem
    {
        private FavoriteFolders parent;
        private FavoriteItems items;
        private MediaAttributes attrs;

        public Favorite(FavoriteFolders parent, int defaultFolderId, IAlbumInfo albumInfo)
        {
            // Assign replaces the whole record, so the default folder id has to be written after
            // it; writing it before would be lost and read back as 0.
            this.Assign(albumInfo);
            this.Record.defaultfolderid = defaultFolderId;
            this.items = new FavoriteItems(this);
            this.parent = parent;
        }

        public Favorite(FavoriteFolders parent, int defaultFolderId, string name)
        {
            // A favourite created by name, not loaded from the database, is marked Added on top of
            // the read, update and delete flags.
            this.attrs |= MediaAttributes.Readable | MediaAttributes.Updatable | MediaAttributes.Deletable | MediaAttributes.Added;
            this.Record = new ItemRecord
            {
                defaultfolderid = defaultFolderId,
                title = name
            };
            this.items = new FavoriteItems(this);
            this.parent = parent;
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        object IFavoriteFolder.DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        IFavoriteItems IFavoriteFolder.Items
        {
            get { return this.items; }
        }

        public int Id
        {
            get { return Record.id; }
        }

        public int DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        public string Title
        {
            get
            {
                return Record.title;
            }
            set
            {
                Record.title = value;
            }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Favorite; }
        }

        internal IPhotoDB PhotoDB
        {
            // FavoriteFolders.GetPhotoDB ignores the folder id, so every favourite reaches the
            // same manager database.
            get { return this.parent.GetPhotoDB(this.DefaultFolderId); }
        }

        public FavoriteItems Items
        {
            get { return this.items; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public FavoriteFolders Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// A backup's albums are read only.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public FavoriteSubClass SubClass
        {
            // Always Static, matching FavoriteFolders, whose interface Add drops the requested
            // subclass.
            get { return FavoriteSubClass.Static; }
        }

        public object CoverMediaId
        {
            // Always reports Guid.Empty, and the setter discards its value, so no cover is ever
            // kept.
            get { return Guid.Empty; }
            set { }
        }

        internal void Assign(IAlbumInfo albumInfo)
        {
            // Saves the flags from before the switch so that a pending Added mark survives a
            // reassignment.
            MediaAttributes fa = this.attrs;
            switch (albumInfo.Category)
            {
                case AlbumCategory.Library:
                    // Library albums gain read, update and delete on top of the existing flags;
                    // any other category drops to None, Added included, until Added is restored
                    // below.
                    this.attrs |= MediaAttributes.Readable | MediaAttributes.Updatable | MediaAttributes.Deletable;
                    break;
                default:
                    attrs = MediaAttributes.None;
                    break;
            }
            if ((fa & MediaAttributes.Added) == MediaAttributes.Added)
            {
                this.attrs |= MediaAttributes.Added;
            }
            this.Record = new ItemRecord
            {
                id = albumInfo.Id,
                title = albumInfo.Title,
            };
        }

        internal void Assign(int id)
        {
            Record.id = id;
        }

        internal void ResetNewAdded()
        {
            // Clears only the Added flag; all other flags stay as they are.
            this.attrs &= ~MediaAttributes.Added;
        }

        public class ItemRecord : DataRecord
        {
            public int id;
            public int defaultfolderid;
            public string title;
        }
    }
}
