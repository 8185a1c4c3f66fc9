using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Serialization;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// The virtual mobile base media structure.
    /// </summary>
    /// <remarks>
    /// The structure holds the mobile media object data.
    /// </remarks>
    public abstract class BaseFileMedia<T> : BaseDeviceObject<T>, IMobileAssignable
        where T : BaseFileMediaRecord, new()
    {
        /// <summary>
        /// Attributes are not part of the record, so they are not persisted or copied by Assign.
        /// </summary>
        protected MediaAttributes attrs;

        public BaseFileMedia()
            : base()
        {
            // New media default to the card as their storage.
            this.Record.StoreMedium = StoreMedium.Card;
        }

        public BaseFileMedia(T record)
            : base(record)
        {
        }

        /// <summary>
        /// An empty or null name leaves the name fields unset; the times are still stamped with
        /// local time.
        /// </summary>
        public BaseFileMedia(string fullName)
            : this()
        {
            if (!string.IsNullOrEmpty(fullName))
            {
                this.Record.Title = fullName.GetFileNameWithoutExtension();
                this.Record.FileName = fullName.GetFileName();
                this.Record.Extension = fullName.GetExtensionWithoutDot();
                this.Record.Path = fullName;
            }
            this.Record.ModifiedTime = this.Record.AddedTime = DateTime.Now;
        }

        #region IMobileAssignable Members

        /// <summary>
        /// Copies size, type and extension. Times are copied only when set, so a MinValue source
        /// keeps this object's own times. Title, path and file name are never copied.
        /// </summary>
        public virtual void Assign(object source)
        {
            IFileMedia fileMedia = source as IFileMedia;
            if (fileMedia != null)
            {
                this.Record.Size = fileMedia.Size;
                this.Record.MediaType = fileMedia.MediaType;
                this.Record.Extension = fileMedia.Extension;

                if (fileMedia.AddedTime != DateTime.MinValue)
                {
                    this.Record.AddedTime = fileMedia.AddedTime;
                }

                if (fileMedia.ModifiedTime != DateTime.MinValue)
                {
                    this.Record.ModifiedTime = fileMedia.ModifiedTime;
                }
            }
        }

        #endregion

        #region Public Properties

        public MediaType MediaType
        {
            get { return this.Record.MediaType; }
            set { this.Record.MediaType = value; }
        }

        public string Title
        {
            get { return this.Record.Title; }
            set { this.Record.Title = value; }
        }

        public string FileName
        {
            get { return this.Record.FileName; }
        }

        public string Path
        {
            get { return this.Record.Path; }
        }

        public string Extension
        {
            get { return this.Record.Extension; } 
        }

        public string MimeType
        {
            get { return this.Record.MimeType; }
        }

        public StoreMedium StoreMedium
        {
            get { return this.Record.StoreMedium; }
            set { this.Record.StoreMedium = value; }
        }

        public DateTime AddedTime
        {
            get { return this.Record.AddedTime; }
            set { this.Record.AddedTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.ModifiedTime; }
            set { this.Record.ModifiedTime = value; }
        }

        public long Size
        {
            get { return this.Record.Size; }
            set { this.Record.Size = value; }
        }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <remarks>
        /// The attribute data must obtained when needed.
        /// </remarks>
        public MediaAttributes Attributes
        {
            get { return attrs; }
            set { attrs = value; }
        }

        #endregion
    }

    /// <summary>
    /// The virtual mobile base media structure.
    /// </summary>
    /// <remarks>
    /// The structure holds the mobile media object data.
    /// </remarks>
    public abstract class BaseMedia<T> : BaseFileMedia<T>
        where T : BaseMediaRecord, new()
    {
        public BaseMedia()
            : base()
        {
        }

        public BaseMedia(T record)
            : base(record)
        {
        }

        public BaseMedia(string fullName)
            : base(fullName)
        {
        }

        /// <summary>
        /// The base copy runs first, and the category is taken only from a source that implements
        /// IMedia.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);

            IMedia media = source as IMedia;
            if (media != null)
            {
                this.Record.Category = media.Category;
            }
        }

        public MediaCategoryType Category
        {
            get { return this.Record.Category; }
        }
    }

    public class BaseObjectRecord : DataRecord
    {
        public string Title;
        public MediaType MediaType;
        public long Size;
        /// <summary>
        /// Local time when the item was added; set together with ModifiedTime when built from a
        /// name.
        /// </summary>
        public DateTime AddedTime;  //Date added for the book, playlist, song, video, or audiobook.
        public DateTime ModifiedTime;
        public StoreMedium StoreMedium;
    }

    public class BaseFileMediaRecord : BaseObjectRecord
    {
        public string FileName;
        public string Extension;
        public string Path;
        public string MimeType;
    }

    public class BaseMediaRecord : BaseFileMediaRecord
    {
        public MediaCategoryType Category;
    }

    public class BasePlayableMediaRecord : BaseMediaRecord
    {
        public Int64 Id;
        public Double Duration;
        public String Artist;
        public String Album;
        public String Genre;
        public Int32 Year;
    }


    /// <summary>
    /// The virtual mobile base playable media structure.
    /// </summary>
    /// <remarks>
    /// The structure holds the mobile playable media object data.
    /// </remarks>
    public abstract class BasePlayableMedia<T> : BaseMedia<T>, IRWLongIdKeyDataItem
        where T : BasePlayableMediaRecord, new()
    {
        public BasePlayableMedia()
            : base()
        {
        }

        public BasePlayableMedia(T record)
            : base(record)
        {
        }

        /// <summary>
        /// The category is set after the base constructor, so it replaces any value that
        /// constructor put on the record.
        /// </summary>
        public BasePlayableMedia(string fullName, MediaCategoryType category)
            : base(fullName)
        {
            // fixup the media category.
            this.Record.Category = category;
        }

        /// <summary>
        /// Id is not copied, so the target keeps its own key.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);

            IPlayableMedia playableMedia = source as IPlayableMedia;
            if (playableMedia != null)
            {
                // Asignment
                this.Record.Duration = playableMedia.Duration;
                this.Record.Artist = playableMedia.Artist;
                this.Record.Album = playableMedia.Album;
                this.Record.Genre = playableMedia.Genre;
                this.Record.Year = playableMedia.Year;
            }
        }

        /// <summary>
        /// Gets or sets the unique Id of a playable media.
        /// </summary>
        public long Id
        {
            get { return this.Record.Id; }
            set { this.Record.Id = value; }
        }

        /// <summary>
        /// Gets or sets the playable duration of the media in seconds. - Double
        /// </summary>
        public Double Duration
        {
            get { return this.Record.Duration; }
            set { this.Record.Duration = value; }
        }

        /// <summary>
        /// Gets or sets the Artist
        /// </summary>
        public string Artist
        {
            get { return this.Record.Artist; }
            set { this.Record.Artist = value; }
        }

        /// <summary>
        /// Gets or sets the Album - String type of the media.
        /// </summary>
        public string Album
        {
            get { return this.Record.Album; }
            set { this.Record.Album = value; }
        }

        /// <summary>
        /// Gets or sets the Genre - String type of the media file.
        /// </summary>
        public string Genre
        {
            get { return this.Record.Genre; }
            set { this.Record.Genre = value; }
        }

        /// <summary>
        /// Gets or sets the Year - Integer type of the media file.
        /// </summary>
        public int Year
        {
            get { return this.Record.Year; }
            set { this.Record.Year = value; }
        }

    }
}
