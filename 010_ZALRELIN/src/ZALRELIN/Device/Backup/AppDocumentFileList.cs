/*
 * Keeps the document files of one app document item. AddFile makes a document bound to that item
 * and appends it, and Find scans the list in order for a matching path. The explicit
 * IAppDocumentFileList members forward to the base list, so callers using the interface get the
 * same behavior.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    internal class AppDocumentFileList : DataItemList<AppDocumentFile, IAppDocumentFile>, IAppDocumentFileList
    {
        private AppDocumentItem owner;

        /// <summary>
        /// Initializes a new instance of the DocumentList class.
        /// </summary>
        public AppDocumentFileList(AppDocumentItem owner)
        {
            this.owner = owner;
        }

        #region IDocList 成员

        public IAppDocumentFile AddFile(string fileName)
        {
            // The given name becomes the document's full name as is; it is not combined with the
            // item's root path.
            AppDocumentFile file = new AppDocumentFile(this.owner, fileName);
            base.Add(file);
            return file;
        }

        public IAppDocumentFile Find(string path)
        {
            foreach (IAppDocumentFile doc in this)
            {
                // string.Equals compares ordinally and case-sensitively; the first match in list
                // order is returned, and null when nothing matches or the list is empty.
                if (string.Equals(doc.Path, path))
                {
                    return doc;
                }
            }
            return null;
        }


        bool IAppDocumentFileList.Contains(IAppDocumentFile value)
        {
            return base.Contains(value);
        }

        void IAppDocumentFileList.Clear()
        {
            base.Clear();
        }

        bool IAppDocumentFileList.Remove(IAppDocumentFile value)
        {
            return base.Remove(value);
        }

        void IAppDocumentFileList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAppDocumentFile IAppDocumentFileList.this[int index]
        {
            get
            {
                return base[index];
            }
        }
        #endregion
    }
}
