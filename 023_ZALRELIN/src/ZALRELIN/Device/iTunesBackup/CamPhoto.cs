/*
 * A Photo built only from an existing folder and record, adding nothing of its own.
 */
using System.Data.SQLite;

namespace ZALRELIN.Device.iTunesBackup
{
    class CamPhoto : Photo
    {
        public CamPhoto(PhotoFolder folder, PhotoRecord photoInfo)
            : base(folder, photoInfo)
        {
        }
    }
}
