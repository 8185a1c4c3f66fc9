/*
 * Keeps the PhotoManager's photo folders and finds them by path or by category. AddSelf adds a
 * folder at exactly the path given. Add first maps any path into a Pictures folder on the device's
 * first storage, returns a folder already at the mapped path, and otherwise creates one. Both
 * create folders with the Artificial flag and call AcceptChanges on the list.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Device.MTP;
using System.IO;

namespace ZALRELIN.Device.WinPhone
{
    class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager owner;

        internal PhotoFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Makes no check for an existing folder at the path, so two calls with one path give two
        /// entries; Find then returns the earlier one.
        /// </summary>
        public IPhotoFolder AddSelf(String path, MediaFolderCategory category)
        {
            PhotoFolder result = new PhotoFolder(owner, path, category,
                MediaAttributes.Auditable
                | MediaAttributes.Includable
                | MediaAttributes.Removable
                | MediaAttributes.Upgradable
                | MediaAttributes.Artificial
                );
            Add(result);
            AcceptChanges();
            return result;
        }

        public IPhotoFolder Add(String path, MediaFolderCategory category)
        {
            // The first lookup uses the raw path, so a path that is already mapped returns its
            // folder before any mapping happens.
            PhotoFolder result = Find(path);
            if (result == null)
            {
                // Requires at least one storage, and the first one is the target of every mapped
                // path.
                MtpObject store =owner.Device.MTPDevice.StorageMtpObjects[0];
                if (String.IsNullOrEmpty(path))
                {
                    path = store.FullPath + "/Pictures";
                }
                else
                {
                    bool isroot = false;
                    // Only the last segment survives mapping: "/Phone/A/B" becomes
                    // "/Phone/Pictures/B".
                    string temp1 = Path.GetFileName(path);
                    string temp2 = path;
                    // Cuts the path to the length of the first storage's path to test whether it
                    // starts at a storage root. With storage "/Phone", "/Phone/Foo" maps to
                    // "/Phone/Pictures/Foo" and "/Phone/Pictures" stays as it is. "D:\Bar" matches
                    // no storage and becomes "/Phone/Pictures/Bar".
                    if (path.Length > store.FullPath.Length)
                    {
                        temp2 = path.Substring(0, store.FullPath.Length);
                    }
                    foreach (MtpObject obj in owner.Device.MTPDevice.StorageMtpObjects)
                    {
                        // This string.Compare is case-sensitive, unlike the comparison in Find.
                        if (string.Compare(temp2, obj.FullPath) == 0)
                        {
                            isroot = true;
                            break;
                        }
                    }
                    if (!isroot)
                    {
                        path = store.FullPath + "/Pictures/"+temp1;
                    }
                    else
                    {
                        string temp3 = "Pictures";
                        if (string.Compare(temp3, temp1) == 0)
                        {
                            path = temp2 + "/" + temp1;
                        }
                        else
                        {
                            path = temp2 + "/" + temp3 + "/" + temp1;
                        }
                    }
                }
                // A second lookup with the mapped path returns any folder already there instead of
                // adding a duplicate.
                result = Find(path);
                if (result != null)
                    return result;
                result = new PhotoFolder(owner, path, category,
                    MediaAttributes.Auditable
                    | MediaAttributes.Includable
                    | MediaAttributes.Removable
                    | MediaAttributes.Upgradable
                    | MediaAttributes.Artificial
                    );
                Add(result);
                AcceptChanges();
            }
            return result;
        }

        /// <summary>
        /// Returns the first folder of category Camera, or null when there is none.
        /// </summary>
        public PhotoFolder CameraFolder
        {
            get
            {
                foreach (PhotoFolder value in this)
                {
                    if (value.Category == MediaFolderCategory.Camera)
                        return value;
                }
                return null;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get { return CameraFolder; }
        }

        /// <summary>
        /// Returns the first folder of category Custom, or null. PhotoManager's load gives the
        /// Custom category to the Pictures folder.
        /// </summary>
        public PhotoFolder LibraryFolder
        {
            get
            {
                foreach (PhotoFolder value in this)
                {
                    if (value.Category == MediaFolderCategory.Custom)
                        return value;
                }
                return null;
            }
        }

        public PhotoFolder Find(String path)
        {
            foreach (PhotoFolder value in this)
            {
                // Compares without regard to case and returns the first match, so
                // "/PHONE/pictures" finds "/Phone/Pictures".
                if (String.Compare(value.Path, path, true) == 0)
                    return value;
            }
            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(String path)
        {
            return Find(path);
        }

        #region IList Members

        /// <summary>
        /// The explicit IPhotoFolderList members below forward to the base list.
        /// </summary>
        void IPhotoFolderList.Clear()
        {
            base.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return base.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }


        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
