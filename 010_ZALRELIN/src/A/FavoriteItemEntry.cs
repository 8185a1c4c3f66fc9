/*
 * Pairs an NFB favorite record with the FavoriteFolderEntry passed in as owner. The record's Id,
 * FolderId and MediaId are exposed as untyped objects for the identity and item interfaces. Order,
 * Media and Folder are plain fields kept beside the record, and their setters do not write into
 * it. Syncing is inherited from DeviceObject, and the explicit ISyncItem member forwards to the
 * same AB.
 */
namespace A {
    internal class FavoriteItemEntry : DeviceObject<NFB>, JCI, IObjectIdentifiable, IDeviceItem, ISyncItem {
        private FavoriteFolderEntry owner;
        public FavoriteItemEntry(FavoriteFolderEntry owner) {
            this.owner = owner;
        }

        public FavoriteItemEntry(FavoriteFolderEntry owner, NFB record) : this(owner) {
            // Runs the owner constructor first, then replaces the record in BT with the given one.
            BT = record;
        }

        public object TB {
            get {
                return BT.Id;
            }

            set {
                // The setter unboxes to long, so a boxed int or any other type throws
                // InvalidCastException instead of being converted. FolderId and MediaId follow the
                // same rule.
                BT.Id = (long)value;
            }
        }

        public object HV {
            get {
                return BT.FolderId;
            }

            set {
                BT.FolderId = (long)value;
            }
        }

        public object KL {
            get {
                return BT.MediaId;
            }

            set {
                BT.MediaId = (long)value;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int order;

        public int Order {
            get {
                return order;
            }

            set {
                order = value;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICategorizedMedia media;

        public ICategorizedMedia Media {
            get {
                return media;
            }

            set {
                media = value;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CYH folder;

        public CYH Folder {
            get {
                return folder;
            }

            set {
                folder = value;
            }
        }

        /// <summary>
        /// Explicit ISyncItem member that only forwards to the inherited AB, so both interfaces start the
        /// same sync task.
        /// </summary>
        IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler callback, object state) {
            return AB(callback, state);
        }
    }
}
