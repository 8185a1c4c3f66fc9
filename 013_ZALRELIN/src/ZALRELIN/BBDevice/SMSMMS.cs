/*
 * Wraps BlackBerry SMS thread and attachment data in the sync-item and media interfaces used by
 * the rest of the program. BBSmsThread wraps its SmsThread's messages in a BBSmses list of BBSms
 * items and marks that list as synced with the PC. Attachment items wrap BB10SmsAttachRecord data
 * and serve thumbnails, streams and copies through VideoInfo, while BBSmsAttachRecords holds them
 * for one message and finds them by record id. Operations that would change the device return null
 * or throw NotSupportedException, and SyncWithPC waits on a WaitSyncThread and returns it.
 */
using System;
using ZALRELIN;
using ZALRELIN.Tasks;
using VFS;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.BBDB;


namespace ZALRELIN.BBDevice
{    
    /// <summary>
    /// Media item for one message attachment, holding the owning BBSms so new ids can be derived
    /// from it.
    /// </summary>
    internal class BBSmsAttachRecord : SyncItem<BB10SmsAttachRecord> , IMedia, IRecordItem
    {
        private BBSms sms;

        /// <summary>
        /// Used by AddAttach for a new attachment; fields not passed in keep the defaults of a new
        /// BB10SmsAttachRecord.
        /// </summary>
        public BBSmsAttachRecord( BBSms sms, string title, string fileName, string mimeType, MediaType mediaType )
        {
            this.sms = sms;
            // Attachment ids are derived from the owning message: a message with RecordId 1000 and
            // two attachments already gives the next one id 1202. The value depends on how many
            // were added before, so after a removal an id still held by an attachment is passed
            // over for the next free one.
            int id = sms.RecordId + sms.Attachments.Count + 200;
            while ( sms.Attachments.FindByRecordId( id ) != null )
            {
                id++;
            }
            InstanceData.Id = id;
            InstanceData.Title = title;
            InstanceData.FileName = fileName;
            InstanceData.MimeType = mimeType;
            InstanceData.MediaType = mediaType;
        }

        /// <summary>
        /// Wraps an existing record as is, keeping the Id it already has.
        /// </summary>
        public BBSmsAttachRecord( BBSms sms, BB10SmsAttachRecord record )
        {
            this.sms = sms;
            InstanceData = record;
        }

        /// <summary>
        /// Only video attachments whose file exists get a thumbnail; every other case returns null.
        /// </summary>
        public System.Drawing.Image GetThumbnail( System.Drawing.Size size )
        {
            System.Drawing.Image image = null;
            if ( image == null && MediaType == MediaType.Video )
            {
                if ( File.Exists( FilePath ) )
                {
                    image = new VideoInfo( InstanceData.Path ).GetThumbnail( size );
                }
            }
            return image;
        }

        /// <summary>
        /// Opens the file through VideoInfo whatever its media type, and returns null when the file
        /// is missing.
        /// </summary>
        public Stream OpenMedia( StreamOperationCallback callback, FileOptions options )
        {
            if( File.Exists( FilePath ) )
            {
                return new VideoInfo( FilePath ).OpenVideo( callback, options );
            }
            return null;
        }
               
        /// <summary>
        /// Unlike the other file methods, this one does not check that the file exists first.
        /// </summary>
        public DataItemOperation CopyFileToPC( FileOperationCallback callback, SyncCompletedHandler completed, object state )
        {
            return new VideoInfo( FilePath ).CopyVideoToPC( callback, completed, state );
        }

        public DataItemOperation GetThumbnailToPC( FileOperationCallback callback, System.Drawing.Size size, SyncCompletedHandler completed, object state )
        {
            if( File.Exists( FilePath ) )
            {
                return new VideoInfo( InstanceData.Path ).GetThumbnailToPC( callback, size, completed, state );
            }
            return null;
        }

        public DataItemOperation DeleteFromDevice( SyncItemCompletedHandler callback, object state )
        {
            return null;
        }

        public BBSms Sms
        {
            get
            {
                return sms;
            }
        }

        public string FileName
        {
            get
            {
                return InstanceData.FileName;
            }
        }

        public string FilePath
        {
            get
            {
                return InstanceData.Path;
            }
        }

        public string FileExtension
        {
            get
            {
                return InstanceData.Extension;
            }
        }

        public string MimeType
        {
            get
            {
                return InstanceData.MimeType;
            }
        }

        public StoreMedium StoreMedium
        {
            get
            {
                return InstanceData.StoreMedium;
            }
        }

        public CropType SupportedCropType
        {
            get
            {
                return CropType.None;
            }
        }

        public string Title
        {
            get
            {
                return InstanceData.Title;
            }
            set
            {
                InstanceData.Title = value;
            }
        }

        public MediaType MediaType
        {
            get
            {
                return InstanceData.MediaType;
            }
        }

        public long Size
        {
            get
            {
                return InstanceData.Size;
            }
        }

        public DateTime AddedTime
        {
            get
            {
                return InstanceData.AddedTime;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return InstanceData.ModifiedTime;
            }
        }

        /// <summary>
        /// The id is returned boxed as an int, and FindByRecordId compares with object.Equals, so a
        /// lookup with the long 1202 does not match the int 1202.
        /// </summary>
        public object RecordId
        {
            get
            {
                return InstanceData.Id;
            }
        }
    }             
    /// <summary>
    /// Attachment list of one message; record ids for new items are computed from its count and
    /// contents.
    /// </summary>
    internal class BBSmsAttachRecords : DataItemList<BBSmsAttachRecord,IMedia>, IDeletableMedia, ISyncableDataItemList<BBSmsAttachRecord, IMedia>
    {
        private BBSms sms;
        private SyncState syncState;

        public BBSmsAttachRecords( BBSms sms )
        {
            this.sms = sms;                    
        }

        IMedia IDeletableMedia.Add( string title, string fileName, string mimeType, MediaType mediaType )
        {
            return AddAttach( title, fileName, mimeType, mediaType );
        }

        /// <summary>
        /// The record is built before Add, so the count used for its id does not yet include it.
        /// </summary>
        public BBSmsAttachRecord AddAttach( string title, string fileName, string mimeType, MediaType mediaType )
        {
            BBSmsAttachRecord record = new BBSmsAttachRecord( sms, title, fileName, mimeType, mediaType );
            Add( record );
            return record;
        }

        /// <summary>
        /// Returns the operation only after DoWait has run.
        /// </summary>
        public DataItemOperation SyncWithPC( SyncCompletedHandler callback, object state )
        {
            WaitSyncThread operation = new WaitSyncThread( callback, state );
            operation.DoWait();
            return operation;
        }
        public DataItemOperation AddToDevice( SyncCompletedHandler callback, object state )
        {
            return AddToDevice( callback, null, state );
        }
        /// <summary>
        /// Adding to the device is not done here; both overloads return null.
        /// </summary>
        public DataItemOperation AddToDevice( SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state )
        {            
            return null;
        }

        /// <summary>
        /// Linear scan in list order that returns the first match; each item is cast to
        /// IRecordItem, so an item that does not implement it makes the cast throw.
        /// </summary>
        public IMedia FindByRecordId( object recordId )
        {
            foreach ( IMedia media in (IEnumerable<IMedia>)this )
            {
                if ( object.Equals( ((IRecordItem)media).RecordId, recordId ) )
                {
                    return media;
                }
            }
            return null;
        }
               
        public BBSms Sms
        {
            get
            {
                return sms;
            }
        }

        public AttachType AttachType
        {
            get
            {
                return AttachType.Sms;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
            // Only code in this assembly can change the sync state.
            internal set
            {
                syncState = value;
            }
        }

        public SyncDataType SyncType
        {
            get
            {
                return SyncDataType.Attachment;
            }
        }

        void IDeletableMedia.Clear()
        {
            base.Clear();
        }

        bool IDeletableMedia.Remove( IMedia media )
        {
            return base.Remove( media );
        }

        void IDeletableMedia.RemoveAt( int index )
        {
            base.RemoveAt( index );
        }

        IMedia IDeletableMedia.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        int ISyncableDataItemList<BBSmsAttachRecord,IMedia>.SyncVersion
        {
            get
            {
                return base.SyncVersion;
            }
        }
    }
    /// <summary>
    /// Thread item that exposes its SmsThread data and the BBSms wrappers built from its messages.
    /// </summary>
    internal class BBSmsThread : SyncItem<SmsThread>, ISmsThread, ISyncableBBDataItem, IReadableBBDataItem
    {
        private BBSmsThreads threads;
        private BBSmses smses;

        /// <summary>
        /// Every message of the thread is wrapped in order, and the list is marked as synced with
        /// the PC only after all of them are added.
        /// </summary>
        public BBSmsThread( BBSmsThreads threads, SmsThread thread )
        {
            this.threads = threads;
            InstanceData = thread;
            smses = new BBSmses( this );
            foreach ( SmsRecord record in thread.Messages )
            {                
                BBSms sms = new BBSms( this, record );
                smses.Add( sms );
            }
            smses.SyncState = SyncState.PC;
        }
        public DataItemOperation SyncWithPC( SyncCompletedHandler callback, object state )
        {
            WaitSyncThread operation = new WaitSyncThread( callback, state );
            operation.DoWait();
            return operation;
        }
        public DataItemOperation DeleteFromDevice( SyncItemCompletedHandler callback, object state )
        {
            return null;
        }
        /// <summary>
        /// Sending is not supported and always throws.
        /// </summary>
        public ISms Send( string number, string content, SmsType smsType, SyncCompletedHandler callback, out DataItemOperation operation )
        {
            throw new NotSupportedException();
        }
        public BBSmsThreads Parent
        {
            get
            {
                return threads;
            }
        }
        public int ContactId
        {
            get
            {
                return InstanceData.ContactId;
            }
        }
        public int UnreadCount
        {
            get
            {
                return InstanceData.UnreadCount;
            }
        }
        /// <summary>
        /// A thread counts as read only when its unread count is exactly 0.
        /// </summary>
        public bool IsRead
        {
            get
            {
                return UnreadCount == 0;
            }
        }
        public string DisplayName
        {
            get
            {
                return InstanceData.DisplayName;
            }
        }
        public DateTime Time
        {
            get
            {
                return InstanceData.Time;
            }
        }
        public string[] Numbers
        {
            get
            {
                return InstanceData.Numbers;
            }
        }
        public string Content
        {
            get
            {
                return InstanceData.Content;
            }
        }
        public SmsAddress[] Recipients
        {
            get
            {
                return InstanceData.Recipients;
            }
        }
        public ISmses Messages
        {
            get
            {
                return smses;
            }
        }
        public int RecordId
        {
            get
            {
                return InstanceData.Id;
            }
        }
    }  
}
