/*
 * Lists the Music items of one MusicManager and exposes them as IAudioList. MusicManager.OnLoad
 * fills the list through ListAdd, and its Musics getter builds filtered copies with Add; the Add
 * and Find overloads declared here throw NotImplementedException. Owner and MusicManager both
 * return the manager given to the constructor, which Music items use to reach the device, and the
 * explicit IAudioList members forward to the base list.
 */
using System;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device;

#pragma warning disable 0067

namespace ZALRELIN.Device.iTunesBackup
{
    class MusicList : DataItemList<Music, IAudio>, IAudioList
    {
        private MusicManager owner;

        public MusicList(MusicManager owner)
        {
            this.owner = owner;
        }

        public MusicManager MusicManager
        {
            get { return this.owner; }
        }
        public IAudio Add(string destFileName)
        {
            throw new NotImplementedException();
        }

        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        public IAudio Find(string path)
        {
            throw new NotImplementedException();
        }

        public IAudio Find(object id)
        {
            throw new NotImplementedException();
        }
        public IAudio Add(string destPath, string destFileName)
        {
            throw new NotImplementedException();
        }

        public MusicManager Owner
        {
            get { return this.owner; }
        }

        bool IAudioList.Contains(IAudio value)
        {
            return this.Contains(value);
        }

        void IAudioList.Clear()
        {
            this.Clear();
        }

        bool IAudioList.Remove(IAudio value)
        {
            return this.Remove(value);
        }

        void IAudioList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IAudio IAudioList.this[int index]
        {
            get { return this[index]; }
        }
    }
}
