using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.MTP
{
    public enum MTP_File_Type
    {
        MTP_normal,
        MTP_folder,
        MTP_playlist,
        MTP_FileType_AllKnownImageFormats,
        MTP_File_Type_Video,
        WMA,
        WMP_PROPERTY_VALUE_OBJECTFORMAT_ASSOCIATION_UNDEFINED
    }

    /// <summary>
    /// One object of an MTP device's tree: its path from the device root, its id on the device as
    /// decimal text, and its parent. The name is the last part of the path.
    /// </summary>
    public class MtpObject
    {
        public MtpObject(MtpDevice device, MtpObject parent, string fullPath, string objectId, MTP_File_Type fileType)
        {
            MTPDevice = device;
            Parent = parent;
            FullPath = fullPath;
            ObjectID = objectId;
            FileType = fileType;
        }

        public MtpDevice MTPDevice { get; private set; }

        public MtpObject Parent { get; private set; }

        public string FullPath { get; internal set; }

        public string ObjectID { get; set; }

        public MTP_File_Type FileType { get; set; }

        public string Name
        {
            get { return FullPath.Substring(FullPath.LastIndexOf('/') + 1); }
        }
    }

    /// <summary>
    /// A storage of the device; its id is libmtp's storage id.
    /// </summary>
    public class MtpStorage : MtpObject
    {
        public MtpStorage(MtpDevice device, MtpObject parent, string fullPath, string objectId)
            : base(device, parent, fullPath, objectId, MTP_File_Type.MTP_folder)
        {
        }

        public ulong TotalSpace
        {
            get { return PlatformAdapter.GetStorageToTalSpace(this); }
        }

        public ulong AvaiableSpace
        {
            get { return PlatformAdapter.GetStorageAvaiableSpace(this); }
        }
    }

    /// <summary>
    /// A file or folder that can be read from, written to or deleted on the device.
    /// </summary>
    public class MtpFileObject : MtpObject
    {
        public MtpFileObject(MtpDevice device, MtpObject parent, string fullPath, string objectId, MTP_File_Type fileType)
            : base(device, parent, fullPath, objectId, fileType)
        {
        }

        public long FileSize { get; set; }

        public Stream readMtpFile(AsyncTask task)
        {
            return PlatformAdapter.ReadFileToStream(this, task);
        }

        /// <summary>
        /// Sends the stream into the parent folder under this object's name; on success the object
        /// takes the id the device gave the new file.
        /// </summary>
        public bool writeMtpFile(AsyncTask task, Stream stream)
        {
            string objid;
            bool written = PlatformAdapter.WriteMtpFile(this, task, stream, out objid);
            if (written)
            {
                ObjectID = objid;
            }
            return written;
        }

        public bool deleteMtpFile()
        {
            return PlatformAdapter.DeleteMtpFile(this);
        }
    }
}
