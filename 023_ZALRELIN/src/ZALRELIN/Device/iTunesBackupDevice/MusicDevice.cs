/*
 * Plain containers for music transfer: a device paired with its playlists, each playlist holding
 * an id, a name and track details with sizes. Only Size does any work, summing the track sizes on
 * every call.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    public class MusicDevice
    {
        private PlayListInfo[] playLists;

        private IMobileDevice device;

        public MusicDevice(IMobileDevice device, PlayListInfo[] playLists)
        {
            this.playLists = playLists;
            this.device = device;
        }

        public PlayListInfo[] PlayLists
        {
            get { return this.playLists; }
        }

        public IMobileDevice Device
        {
            get { return this.device; }
        }
    }

    public class PlayListInfo
    {

        /// <summary>
        /// The tracks array is stored as given, not copied. A null array makes MusicCount and Size
        /// throw.
        /// </summary>
        public PlayListInfo(long id, string playListName, MusicDetail[] tracks)
        {
            this.Id = id;
            this.name = playListName;
            this.musics = tracks;
        }
        public long ID
        {
            get { return this.Id; }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int MusicCount
        {
            get { return musics.Length; }
        }

        /// <summary>
        /// Recomputed on each access. For tracks of sizes 3 and 4 it returns 7, and 0 for an empty
        /// playlist.
        /// </summary>
        public long Size
        {
            get
            {
                long size = 0;
                foreach (MusicDetail music in this.musics)
                {
                    size += music.Size;
                }
                return size;
            }
        }

        public MusicDetail[] Musics
        {
            get { return musics; }
        }
        private long Id;
        private String name = String.Empty;
        /// <summary>
        /// Starts empty, but the constructor always replaces it with the tracks passed in.
        /// </summary>
        private MusicDetail[] musics = new MusicDetail[0];
    }

    public class MusicDetail
    {
        public MusicDetail(int id, long size)
        {
            this.id = id;
            this.size = size;
        }
        public int ID
        {
            get { return id; }
        }

        public long Size
        {
            get { return size; }
        }
        private int id;

        private long size;

    }
}
