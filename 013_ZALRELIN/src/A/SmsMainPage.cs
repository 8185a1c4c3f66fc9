/*
 * Provides null-aware column readers for DataRow values and a read-only audio module that groups
 * files into folder and item lists. DFC.XQ clears its folder list, takes a file list from the
 * context, creates one GFC folder from the first file's directory through EFC, and adds a numbered
 * JFC item for each file whose lowercased extension is in the module's list. EFC numbers folders
 * and finds them by path or category, GFC keeps its folder data in an FFC record, and HFC holds
 * the items of one folder. DFC's four task methods, GFC.AB and both HFC.I overloads throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Drawing;
using System.Data;
using System.Data.SQLite;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;

namespace A
{
    public static class CFC
    {
        /// <summary>
        /// Binds a native library entry point; the path comes back as a BSTR marshalled into the
        /// out string, and the int result is passed through unchanged.
        /// </summary>
        [DllImport("iMobileDevice.dylib", EntryPoint = "GetBerryBackupPath", ExactSpelling = true)]
        public static extern int I([MarshalAs(UnmanagedType.BStr)] out string path);
 
        /// <summary>
        /// DBNull and values Convert.ToInt32 cannot handle both give int.MinValue, and a failed
        /// conversion is also logged; e.g. "42" gives 42 while "abc" gives int.MinValue.
        /// int.MinValue, not 0, marks a missing or bad value.
        /// </summary>
        public static int I(DataRow row, string column)
        {
            int value = 0;
            object raw = row[column];
            if (raw != DBNull.Value)
            {
                try
                {
                    value = Convert.ToInt32(raw);
                }
                catch (System.Exception ex)
                {
                    VPK.I(string.Format(LFC.I(24985), ex.Message), UPK.Error);
                    value = int.MinValue;
                }
            }
            else
            {
                value = int.MinValue;
            }

            return value;
        }

        /// <summary>
        /// Same rules as the int reader, with long.MinValue marking DBNull or a failed conversion.
        /// </summary>
        public static long qx(DataRow row, string column)
        {
            long value = 0L;
            object raw = row[column];
            if (raw != DBNull.Value)
            {
                try
                {
                    value = Convert.ToInt64(raw);
                }
                catch (System.Exception ex)
                {
                    VPK.I(string.Format(LFC.I(25026), ex.Message), UPK.Error);
                    value = long.MinValue;
                }
            }
            else
            {
                value = long.MinValue;
            }

            return value;
        }
         
        /// <summary>
        /// Unlike the numeric readers, DBNull and a failed conversion both give false, so false
        /// does not show whether the column held a value; e.g. 1 gives true, while the string "yes"
        /// fails and gives false.
        /// </summary>
        public static bool qy(DataRow row, string column)
        {
            bool value = false;
            object raw = row[column];
            if (raw != DBNull.Value)
            {
                try
                {
                    value = Convert.ToBoolean(raw);
                }
                catch (System.Exception ex)
                {
                    VPK.I(string.Format(LFC.I(25069), ex.Message), UPK.Error);
                    value = false;
                }
            }

            return value;
        }

        /// <summary>
        /// DBNull gives an empty string, as does a failed conversion after it is logged.
        /// </summary>
        public static string qz(DataRow row, string column)
        {
            string value = string.Empty;
            object raw = row[column];
            if (raw != DBNull.Value)
            {
                try
                {
                    value = Convert.ToString(raw);
                }
                catch (System.Exception ex)
                {
                    VPK.I(string.Format(LFC.I(25118), ex.Message), UPK.Error);
                    value = string.Empty;
                }
            }

            return value;
        } 
    }


    /// <summary>
    /// Loading fills the folder list and NM counts from it, while each of the four task methods
    /// throws NotSupportedException.
    /// </summary>
    internal class DFC : QUB, ADI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IFormatSupport
    {
        private TZB context;
        private EFC folders;
        /// <summary>
        /// Entries must be in the form Path.GetExtension returns after ToLower, leading dot
        /// included, or no file will match them.
        /// </summary>
        private List<string> extensions;

        public DFC(TZB context)
        {
            this.context = context;
            folders = new EFC(this);

            extensions = new List<string>();
            extensions.AddRange(new string[] 
            {
                LFC.I(25159),
                LFC.I(25168),
                LFC.I(25177),
                LFC.I(25186),
                LFC.I(25197),
                LFC.I(25206),
                LFC.I(25215),
                LFC.I(25224),
                LFC.I(25233),
                LFC.I(25242),
                LFC.I(25251),
                LFC.I(25260),
                LFC.I(25269)
            });
        }

        public virtual EDI MW
        {
            get
            {
                return folders;
            }
        }

        /// <summary>
        /// Sums the item counts of all folders; each entry must be a GFC, or the cast throws.
        /// </summary>
        public virtual int NM
        {
            get
            {
                int num = 0;
                using (IEnumerator<CDI> enumerator = ((IEnumerable<CDI>)folders).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        GFC folder = (GFC)enumerator.Current;
                        num += folder.HBB.Count;
                    }
                }
                return num;
            }
        }

        public IDeviceTask YB(OBI I, SyncCompletedHandler Z, object AB)
        {
            throw new NotSupportedException();
        }

        public TZB PS
        {
            get
            {
                return context;
            }
        }

        public IDeviceTask AB(SyncCompletedHandler I, SyncItemCompletedHandler Z, object AB)
        {
            throw new NotSupportedException();
        }

        public DHK BB
        {
            get
            {
                return DHK.ExportSdCard;
            }
        }

        public IDeviceTask AB(SyncCompletedHandler I, object Z)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask XB(SyncCompletedHandler I, object Z)
        {
            throw new NotSupportedException();
        }
        
        public string[] GC
        {
            get
            {
                return extensions.ToArray();
            }
        }
        
        public IEncodeParameters HC
        {
            get
            {
                return RQI.AB(context.SC.ScreenSize, MediaType.Audio, TUD.MusicPreview);
            }
        }
        
        public WXH IC
        {
            get
            {
                return WXH.BBATAppearNumAndSizeAndCode;
            }
        }
        
        /// <summary>
        /// Returns false without touching the folders when context.VC tests false. Otherwise the
        /// list is cleared and rebuilt, and true is returned even when there are no files.
        /// </summary>
        protected override bool XQ(ITK task, object state)
        {
            bool result = false;
            if (context.VC)
            {
                folders.Clear();
                string[] files = context.VC.ql().ToArray();
                if (files.Length > 0)
                {
                    GFC folder = null;
                    int num = 0;
                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];
                        // Only one folder is created, from the directory of the first file, and
                        // every accepted file is added to it even if it lies in another directory.
                        if (folder == null)
                        {
                            folder = (GFC)folders.I(Path.GetDirectoryName(file), EYH.Audio);
                        }
                        // Files with other extensions are skipped without using a number, so
                        // numbers run over accepted files only; e.g. with files A, B and C where B
                        // is not accepted, A gets 1 and C gets 2.
                        if (extensions.Contains(Path.GetExtension(file).ToLower()))
                        {
                            num++;
                            JFC item = new JFC(folder, num, file);
                            folder.HBB.Add(item);
                        }
                    }
                    // Changes on the item list are accepted once, after all items are added.
                    folder.HBB.AcceptChanges();
                }
                result = true;
            }
            return result;
        }
    }

   
    internal class EFC : DataItemList<GFC, CDI>, EDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private DFC owner;
        /// <summary>
        /// lastId is increased before use, so folders get ids 1, 2, 3 in creation order; clearing
        /// the list does not reset it, so a later load continues from the last id.
        /// </summary>
        private long lastId;
        
        public EFC(DFC owner)
        {
            this.owner = owner;
        }
        
        public CDI I(string path, EYH category)
        {
            GFC folder = new GFC(owner, lastId += 1L, path, category);
            Add(folder);
            return folder;
        }
        
        /// <summary>
        /// Returns the first folder whose path equals the given one under a current-culture,
        /// case-insensitive comparison, or null.
        /// </summary>
        public CDI OD(string path)
        {
            foreach (CDI current in (IEnumerable<CDI>)this)
            {
                GFC folder = (GFC)current;
                if (string.Equals(folder.LB, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return folder;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns the first folder with the given category, or null.
        /// </summary>
        public GFC OD(EYH category)
        {
            using (IEnumerator<CDI> enumerator = ((IEnumerable<CDI>)this).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GFC folder = (GFC)enumerator.Current;
                    if (folder.Category == category)
                    {
                        return folder;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Always returns null.
        /// </summary>
        public CDI IBB
        {
            get
            {
                return null;
            }
        }
        
        void EDI.Clear()
        {
            base.Clear();
        }
        
        bool EDI.RN(CDI item)
        {
            return base.Remove(item);
        }
        
        void EDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        
        CDI EDI.get_SN(int index)
        {
            return base[index];
        }
    }

    /// <summary>
    /// The folder's id, path, title and category live in its FFC object BT, and its items live in
    /// an HFC owned by this folder.
    /// </summary>
    internal class GFC : GTB<GFC.FFC>, CDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        private DFC owner;
        private HFC items;
 
        public GFC(DFC owner, long id, string path, EYH category)
        {
            this.owner = owner;
            items = new HFC(this);
            BT.FolderId = id;
            // The title is the last path segment, e.g. "/music/rock" gives "rock"; a null or empty
            // path leaves the title unset, but the path is still stored.
            if (!string.IsNullOrEmpty(path))
            {
                Title = Path.GetFileName(path);
            }
            LB = path;
            Category = category;
        }
        
        /// <summary>
        /// Wraps existing folder data as given, without setting a title or category.
        /// </summary>
        public GFC(DFC owner, FFC data)
        {
            this.owner = owner;
            items = new HFC(this);
            BT = data;
        }
        
        /// <summary>
        /// Accepts changes on the folder itself first, then on its items.
        /// </summary>
        public override void AU()
        {
            base.AU();
            items.AcceptChanges();
        }
        
        public DFC IGB
        {
            get
            {
                return owner;
            }
        }
        
        /// <summary>
        /// The interface property and the public HBB return the same HFC instance.
        /// </summary>
        DDI CDI.HBB
        {
            get
            {
                return items;
            }
        }
        
        public HFC HBB
        {
            get
            {
                return items;
            }
        }
        
        public object TB
        {
            get
            {
                return BT.FolderId;
            }
        }
     
        /// <summary>
        /// Returns null and starts no task.
        /// </summary>
        public IDeviceTask HB(IDataTarget I, Size Z, SyncCompletedHandler AB, object BB)
        {
            return null;
        }
 
        public EYH Category
        {
            get
            {
                return BT.FolderCategory;
            }
            set
            {
                BT.FolderCategory = value;
            }
        }
        
        public BYH Kind
        {
            get
            {
                return BYH.None;
            }
        }
        
        public string LB
        {
            get
            {
                return BT.FolderPath;
            }
            set
            {
                BT.FolderPath = value;
            }
        }

        public string Title
        {
            get
            {
                return BT.FolderTitle;
            }
            set
            {
                BT.FolderTitle = value;
            }
        }

        public QXH OB
        {
            get
            {
                return QXH.List;
            }
        }

        public IDeviceTask AB(SyncItemCompletedHandler I, object Z)
        {
            throw new System.NotSupportedException();
        }
        
        internal class FFC : HTB
        {
            public long FolderId;
            public string FolderPath;
            public string FolderTitle;
            public EYH FolderCategory;
        }
    }

   
    /// <summary>
    /// Adding items by path is not supported here; the explicit interface members pass straight
    /// through to the base list.
    /// </summary>
    internal class HFC : DataItemList<JFC, BDI>, DDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private GFC owner;
        
        public HFC(GFC owner)
        {
            this.owner = owner;
        }
        
        public BDI I(string path)
        {
            throw new NotSupportedException();
        }
        
        public BDI I(string path, MediaCategoryType category)
        {
            throw new NotSupportedException();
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

        BDI DDI.get_SN(int index)
        {
            return (BDI)base[index];
        }
    }
}
