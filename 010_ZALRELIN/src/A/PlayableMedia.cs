/*
 * Adds playback metadata to the category-aware Media base: duration, artist, album, genre and
 * year, plus an untyped Id, all held in a VEB record. The category constructor fills the file
 * fields from the path through the base, then sets the category, which Media exposes read-only. ND
 * layers the audio tags on top of the base media and category data.
 */
namespace A {
    internal abstract class PlayableMedia<I> : Media<I> where I : VEB, new() {
        public PlayableMedia() {
        }

        public PlayableMedia(I record) : base(record) {
        }

        public PlayableMedia(string path, ZALRELIN.Device.MediaCategoryType category) : base(path) {
            ((UEB)this.BT).Category = category;
        }

        /// <summary>
        /// Adds audio tags from source when it provides IPlayableMediaInfo data; these always overwrite the stored
        /// values.
        /// </summary>
        public override void ND(object source) {
            base.ND(source);
            IPlayableMediaInfo media = VKB.I(source);
            if (media != null) {
                ((VEB)this.BT).Duration = media.PM;
                ((VEB)this.BT).Artist = media.SM;
                ((VEB)this.BT).Album = media.TM;
                ((VEB)this.BT).Genre = media.UM;
                ((VEB)this.BT).Year = media.WM;
            }
        }

        public object TB {
            get {
                return ((VEB)this.BT).Id;
            }

            // The setter unboxes to long, so only a boxed long is accepted. A boxed int throws
            // InvalidCastException.
            set {
                ((VEB)this.BT).Id = (long)value;
            }
        }

        public double PM {
            get {
                return ((VEB)this.BT).Duration;
            }

            set {
                ((VEB)this.BT).Duration = value;
            }
        }

        public string SM {
            get {
                return ((VEB)this.BT).Artist;
            }

            set {
                ((VEB)this.BT).Artist = value;
            }
        }

        public string TM {
            get {
                return ((VEB)this.BT).Album;
            }

            set {
                ((VEB)this.BT).Album = value;
            }
        }

        public string UM {
            get {
                return ((VEB)this.BT).Genre;
            }

            set {
                ((VEB)this.BT).Genre = value;
            }
        }

        public int WM {
            get {
                return ((VEB)this.BT).Year;
            }

            set {
                ((VEB)this.BT).Year = value;
            }
        }
    }
}
