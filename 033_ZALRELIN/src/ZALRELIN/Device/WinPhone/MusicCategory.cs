/*
 * Keeps an integer id and a title as one read-only audio category. The constructor sets both, and
 * nothing changes them afterwards.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class MusicCategory : IAudioCategory, ILongIdKeyDataItem
    {
        int id;
        string title;

        public MusicCategory(int id, string title)
        {
            this.id = id;
            this.title = title;
        }

        #region IAudioCategory Members

        public string Title
        {
            get { return title; }
        }

        public int Id
        {
            get { return id; }
        }

        #endregion

        #region ILongIdKeyDataItem Members

        /// <summary>
        /// The long id required by ILongIdKeyDataItem is not offered, and reading it throws
        /// NotSupportedException.
        /// </summary>
        long ILongIdKeyDataItem.Id
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

    }
}
