using System.Collections.Generic;

namespace ZALRELIN.Device.MTP
{
    /// <summary>
    /// A playlist of the device, in the given folder under the given name; its id is null until
    /// createPlayList has made it on the device. Its entries are the tracks' object ids.
    /// </summary>
    public class MtpPlayList : MtpObject
    {
        public MtpPlayList(MtpDevice device, MtpObject parent, string name, string objectId)
            : base(device, parent, parent == null ? name : parent.FullPath.TrimEnd('/') + "/" + name, objectId, MTP_File_Type.WMP_PROPERTY_VALUE_OBJECTFORMAT_ASSOCIATION_UNDEFINED)
        {
        }

        public List<string> readMtpPlayList()
        {
            return PlatformAdapter.ReadPlaylistFile(this);
        }

        /// <summary>
        /// Makes the playlist on the device; on success it takes the id the device gave it and
        /// joins the device's cache.
        /// </summary>
        public bool createPlayList(List<string> trackIds)
        {
            string objid;
            bool created = PlatformAdapter.CreatePlaylistFile(this, trackIds, out objid);
            if (created)
            {
                ObjectID = objid;
                MTPDevice.AddCacheItem(this);
            }
            return created;
        }

        /// <summary>
        /// Replaces the tracks of the playlist on the device with these, and renames it when a name
        /// is given.
        /// </summary>
        public bool updatePlayList(List<string> trackIds, string name = null)
        {
            return PlatformAdapter.UpdatePlaylistFile(this, trackIds, name);
        }
    }
}
