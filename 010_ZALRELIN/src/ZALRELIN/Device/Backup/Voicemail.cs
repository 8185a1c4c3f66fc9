/*
 * Wraps a VoicemailRecord as a playable media item belonging to a VoicemailManager. The record
 * sits in the inherited Record property, and Name, Number and State read and write its fields
 * directly, so a change through this object is a change to that record. File work finds its
 * FileManager through the owner's Device, so the owner and its Device must be set before any such
 * call. The explicit interface members add no logic: each returns the inherited member of the same
 * name, giving one implementation under many interfaces.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    [DebuggerDisplay("Number='{Number}', Name='{Name}'")]
    internal class Voicemail: PlayableMedia<VoicemailRecord>, IVoicemail, IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IBaseMetaInfo, IObjectIdKeyDataItem, IMobileItemSync
    {
        /// <summary>
        /// Used in the shown code only to reach the device's FileManager.
        /// </summary>
        private VoicemailManager owner;

        /// <summary>
        /// Takes the given record as the item's state; no field is set or checked here.
        /// </summary>
        public Voicemail(VoicemailManager owner, VoicemailRecord voicemail)
        {
            this.owner = owner;
            Record = voicemail;
        }

        /// <summary>
        /// Sets four fields on the Record already held, instead of assigning a new record, so Name
        /// and any other fields stay as that record started.
        /// </summary>
        public Voicemail(VoicemailManager owner, string number, DateTime time, double duration, VoicemailState state)
        {
            this.owner = owner;

            Record.Number = number;
            Record.AddedTime = time;
            Record.Duration = duration;
            Record.State = state;
        }

        /// <summary>
        /// Looked up on every access instead of stored, so it always follows whatever device the
        /// owner refers to at that moment.
        /// </summary>
        public override FileManager FileManager
        {
            get { return owner.Device.FileManager; }
        }

        public string Name
        {
            get { return Record.Name; }
            set { Record.Name = value; }
        }

        public string Number
        {
            get { return Record.Number; }
            set { Record.Number = value; }
        }

        public VoicemailState State
        {
            get { return Record.State; }
            set { Record.State = value; }
        }

        #region IMedia Members

        /// <summary>
        /// Explicit implementations give interface callers the inherited values. Each one returns
        /// the base member unchanged.
        /// </summary>
        double IPlayableMedia.Duration { get { return Duration; } }
        MediaCategoryType IMedia.Category { get { return Category; } }

        #endregion

        #region IFileMedia Members

        string IFileMedia.FileName { get { return FileName; } }
        string IFileMedia.Path { get { return Path; } }
        string IFileMedia.Extension { get { return Extension; } }
        string IFileMedia.MimeType { get { return MimeType; } }
        StoreMedium IFileMedia.StoreMedium { get { return StoreMedium; } }
        MediaAttributes IFileMedia.Attributes { get { return Attributes; } }

        /// <summary>
        /// Passes mode and options through unchanged to the inherited Open.
        /// </summary>
        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return Open(mode, options);
        }

        /// <summary>
        /// The transfer and thumbnail methods return the inherited task as it is, and pass the
        /// completed handler and userState on untouched, so callbacks behave as the base defines.
        /// </summary>
        IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return Get(storage, completed, userState);
        }

        IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return Put(source, completed, userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return SetThumbnail(source, completed, userState);
        }

        #endregion

        #region IBaseMedia Members

        string IBaseMedia.Title { get { return Title; } set { Title = value; } }
        MediaType IBaseMedia.MediaType { get { return MediaType; } }
        long IBaseMedia.Size { get { return Size; } }
        DateTime IBaseMedia.AddedTime { get { return AddedTime; } }
        DateTime IBaseMedia.ModifiedTime { get { return ModifiedTime; } }

        #endregion

        #region IMobileItemSync Members

        /// <summary>
        /// Save reports through SyncItemCompletedHandler, not the SyncCompletedHandler used by the
        /// file transfers above.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }

        #endregion

        #region IBaseMetaInfo Members

        string IBaseMetaInfo.Artist { get { return Artist; } set { Artist = value; } }
        string IBaseMetaInfo.Album { get { return Album; } set { Album = value; } }
        string IBaseMetaInfo.Genre { get { return Genre; } set { Genre = value; } }
        int   IBaseMetaInfo.Year { get { return Year; } set { Year = value; } }

        #endregion

        #region IObjectIdKeyDataItem Members

        /// <summary>
        /// Browsable(false) keeps the id out of designer property grids, and the id is exposed as a
        /// plain object for the keyed data item contract.
        /// </summary>
        [Browsable(false)]
        object IObjectIdKeyDataItem.Id { get { return Id; } }

        #endregion
    }
}
