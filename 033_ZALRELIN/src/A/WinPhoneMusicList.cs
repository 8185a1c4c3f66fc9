/*
 * Holds the WinPhoneMusic items of one album. I(path) creates a record-only item with a sanitized,
 * unique file name. I(file) wraps a file already on the device. Name uniqueness is checked by a
 * linear scan of the record names, and items are added without accepting changes.
 */
namespace A
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;

    using ZALRELIN.Device;

    #endregion

    internal class WinPhoneMusicList : ZALRELIN.Device.DataItemList<WinPhoneMusic, BDI>, DDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private WinPhoneMusicAlbum album;

        public WinPhoneMusicList(WinPhoneMusicAlbum album)
        {
            this.album = album;
        }

        #region Implemented Interfaces

        #region IMediaGroup<IMediaItem>

        public BDI I(string path)
        {
            string fileName = Path.GetFileName(path);
            // The name is passed through WinPhoneDevice.VC with '_' before the uniqueness check.
            fileName = WinPhoneDevice.VC(fileName, '_');

            WinPhoneMusic item = new WinPhoneMusic(album, null, string.Empty);
            // The item is created with no file, so reading KB returns null. Its name is kept in
            // the record, which ContainsFileName reads, so such names act as taken too.
            item.KB = GetUniqueName(fileName);
            // Add alone leaves the addition pending until AcceptChanges runs on the list.
            Add(item);

            return item;
        }

        public BDI I(AZD file)
        {
            WinPhoneMusic item = new WinPhoneMusic(album, file, string.Empty);
            Add(item);

            return item;
        }

        /// <summary>
        /// The category is not passed on; this behaves like I(path).
        /// </summary>
        public BDI I(string path, MediaCategoryType category)
        {
            return I(path);
        }
        #endregion
        #endregion

        /// <summary>
        /// Exact, case-sensitive comparison against each record's Z. Items built from a device file
        /// carry the file's BB there, so those names count as taken too.
        /// </summary>
        private bool ContainsFileName(string name)
        {
            foreach (WinPhoneMusic item in this)
            {
                if (string.Equals(item.BT.Z, name) == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends a counter before the extension until a free name is found. If "song.mp3" and
        /// "song(1).mp3" exist, the result is "song(2).mp3". Each try rescans the whole list.
        /// </summary>
        private string GetUniqueName(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            string baseName = Path.GetFileNameWithoutExtension(fileName);

            string candidate = baseName + extension;
            int counter = 1;

            while (true)
            {
                if (!ContainsFileName(candidate))
                {
                    break;
                }

                candidate = string.Format("{0}({1}){2}", baseName, counter, extension);
                counter++;
            }

            return candidate;
        }

        void DDI.Clear()
        {
            base.Clear();
        }

        bool DDI.RN(BDI item)
        {
            return base.Remove(item);
        }

        void DDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        BDI DDI.this[int index]
        {
            get { return base[index]; }
        }
    }
}
