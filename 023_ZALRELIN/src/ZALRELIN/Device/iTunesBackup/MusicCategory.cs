/*
 * Holds an audio category as a fixed int id and title; only the int Id works, because the explicit
 * long Id throws NotImplementedException.
 */
using System;
using ZALRELIN;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackup
{
    class MusicCategory : IAudioCategory
    {
        private int id;
        private string title;

        public MusicCategory(int id, string title)
        {
            this.id = id;
            this.title = title;
        }
 
        public string Title
        {
            get { return this.title; }
        }

        #region IIntIdKeyDataItem Members

        public int Id
        {
            get { return id; }
        }

        #endregion

        #region ILongIdKeyDataItem Members

        long ILongIdKeyDataItem.Id
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
