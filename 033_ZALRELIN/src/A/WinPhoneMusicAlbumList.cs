namespace A
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;

    using ZALRELIN.Device;

    #endregion

    class WinPhoneMusicAlbumList : ZALRELIN.Device.DataItemList<WinPhoneMusicAlbum, CDI>, EDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        WinPhoneMusicManager owner;

        public WinPhoneMusicAlbumList(WinPhoneMusicManager owner)
        {
            this.owner = owner;
        }

        #region Implemented Interfaces

        #region IMediaCollection

        /// <summary>
        /// Adds without checking for an existing album with the same path, then accepts the list's
        /// changes at once.
        /// </summary>
        public CDI NHB(string path, EYH category)
        {
            WinPhoneMusicAlbum album = new WinPhoneMusicAlbum(owner, path, category);

            Add(album);
            base.AcceptChanges();

            return album;
        }

        public CDI IBB
        {
            get { return null; }
        }

        #endregion
        #endregion

        public CDI I(string path, EYH category)
        {
            WinPhoneMusicAlbum album = OD(path) as WinPhoneMusicAlbum;
            if (album == null)
            {
                BZD root = owner.PS.VC.I[0];

                if (string.IsNullOrEmpty(path))
                {
                    path = root.I + "Music";
                }
                else
                {
                    bool found = false;
                    string fileName = System.IO.Path.GetFileName(path);
                    string prefix = path;

                    // The prefix length always follows the first storage's root, even when
                    // comparing against other storages.
                    if (path.Length > root.I.Length)
                    {
                        prefix = path.Substring(0, root.I.Length);
                    }

                    foreach (BZD storage in owner.PS.VC.I)
                    {
                        // string.Compare here is culture-sensitive and case-sensitive, unlike the
                        // case-insensitive match in OD.
                        if (string.Compare(prefix, storage.I) == 0)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        path = root.I + "Music\\" + fileName;
                    }
                    else
                    {
                        string thumbnailName = "Thumb.jpg";
                        if (string.Compare(thumbnailName, fileName) == 0)
                        {
                            path = prefix + EOL.I(2355) + fileName;
                        }
                        else
                        {
                            path = prefix + "Music\\" + fileName;
                        }
                    }
                }

                // The remapped path may already belong to an album, so it is looked up again
                // before creating one.
                album = OD(path) as WinPhoneMusicAlbum;
                if (album == null)
                {
                    album = new WinPhoneMusicAlbum(owner, path, category);
                    Add(album);
                    base.AcceptChanges();
                }
            }

            return album;
        }

        /// <summary>
        /// Linear scan comparing album paths with current-culture rules, ignoring case; the first
        /// match wins.
        /// </summary>
        public CDI OD(string path)
        {
            foreach (WinPhoneMusicAlbum album in this)
            {
                if (string.Equals(album.LB, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return album;
                }
            }

            return null;
        }

        /// <summary>
        /// Assumes every entry is a WinPhoneMusicAlbum, because a non-WinPhoneMusicAlbum entry would fail on the Category read.
        /// </summary>
        public WinPhoneMusicAlbum OD(EYH category)
        {
            foreach (CDI group in this)
            {
                WinPhoneMusicAlbum album = group as WinPhoneMusicAlbum;
                if (album.Category == category)
                {
                    return album;
                }
            }

            // Null when no album has the category.
            return null;
        }

        void EDI.Clear()
        {
            base.Clear();
        }

        bool EDI.RN(CDI group)
        {
            return base.Remove(group);
        }

        void EDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        CDI EDI.this[int index]
        {
            get { return base[index]; }
        }
    }
}
