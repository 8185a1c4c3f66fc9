/*
 * Holds a file or folder entry whose name, path, kind, timestamps, attributes and flags all live
 * in the FileSystemInfoRecord kept in base.BT. The constructor derives every starting value from a
 * single path. Renaming through BE also rewrites the path, and changing the kind through KZ keeps
 * the Directory attribute in step. FJ turns the item's change state into a yes or no answer for
 * the sync code.
 */
namespace A
{
    using MobileDevice;
    using System;
    using System.IO;
    using ZALRELIN;

    /// <summary>
    /// Note or folder entry backed by the FileSystemInfoRecord state object; the constructor sets name, path,
    /// timestamps and attributes from one path.
    /// </summary>
    public abstract class BaseDeviceFileSystemInfo : GTB<BaseDeviceFileSystemInfo.FileSystemInfoRecord>, VAI, IDeviceItem, PJL, JJL, LJL, OJL, ISyncItem
    {
        /// <summary>
        /// The path argument is parsed by RPK and HQK helpers into the name fields, and the same
        /// path is kept as SG.
        /// </summary>
        public BaseDeviceFileSystemInfo(string path)
        {
            // BE is assigned before SG on purpose. The BE setter builds a path from a still-unset
            // SG, and the assignment of SG a few lines below then replaces it with the real path
            // argument.
            this.BE = RPK.I(path);
            string str = RPK.CB(path);
            this.MB = str;
            string str2 = str;
            this.SG = path;
            this.NB = HQK.Z(str2);
            // DateTime.Now is read once, so all three timestamps start with exactly the same
            // value.
            DateTime time = DateTime.Now;
            this.JZ = time;
            this.IZ = time;
            this.HZ = time;
            // The attributes start as Device plus Offline. The Directory flag is added only if KZ
            // is later set to Directory.
            this.OB = FileAttributes.Device | FileAttributes.Offline;
        }

        public string BE
        {
            get
            {
                return base.BT.I;
            }
            // A rename also moves the path. RPK.AB is applied to the current SG, and the result is
            // combined with the new name. SG must still hold the old path at that point, which is
            // why it is read before being overwritten.
            set
            {
                base.BT.I = value;
                base.BT.Z = RPK.AB(RPK.AB(this.SG), value);
            }
        }

        public string SG
        {
            get
            {
                return base.BT.Z;
            }
            set
            {
                base.BT.Z = value;
            }
        }

        public string GZ
        {
            get
            {
                return base.BT.BB;
            }
            set
            {
                base.BT.BB = value;
            }
        }

        public string MB
        {
            get
            {
                return base.BT.AB;
            }
            set
            {
                base.BT.AB = value;
            }
        }

        public DateTime HZ
        {
            get
            {
                return base.BT.cg;
            }
            set
            {
                base.BT.cg = value;
            }
        }

        public DateTime IZ
        {
            get
            {
                return base.BT.ch;
            }
            set
            {
                base.BT.ch = value;
            }
        }

        public DateTime JZ
        {
            get
            {
                return base.BT.ci;
            }
            set
            {
                base.BT.ci = value;
            }
        }

        public FileAttributes OB
        {
            get
            {
                return base.BT.ck;
            }
            set
            {
                base.BT.ck = value;
            }
        }

        public NJL KZ
        {
            get
            {
                return base.BT.cj;
            }
            set
            {
                base.BT.cj = value;
                // Keeps the Directory bit of the attributes in step with the kind. Starting from
                // Device|Offline, setting Directory gives Device|Offline|Directory. Any other kind
                // clears only that bit and keeps the rest. Assigning OB directly does not update
                // KZ.
                if (value == NJL.Directory)
                {
                    base.BT.ck = FileAttributes.Directory | base.BT.ck;
                }
                else
                {
                    base.BT.ck = base.BT.ck & ~FileAttributes.Directory;
                }
            }
        }

        /// <summary>
        /// Always true for every instance of this class.
        /// </summary>
        public bool LZ
        {
            get
            {
                return true;
            }
        }

        public string NB
        {
            get
            {
                return base.BT.CB;
            }
            set
            {
                base.BT.CB = value;
            }
        }

        public bool JAB
        {
            get
            {
                return base.BT.cl;
            }
            set
            {
                base.BT.cl = value;
            }
        }

        public long GAB
        {
            get
            {
                return base.BT.cm;
            }
            set
            {
                base.BT.cm = value;
            }
        }

        /// <summary>
        /// True for the Unchanged, Modified and Deleted states, and false for every other state,
        /// including Added. It is virtual, so derived types may override it.
        /// </summary>
        public virtual bool FJ
        {
            get
            {
                IWH fab = this.FAB;
                return ((fab == IWH.Unchanged) || ((fab == IWH.Modified) || (fab == IWH.Deleted)));
            }
        }

        /// <summary>
        /// Every instance reports the same fixed JNK.I value.
        /// </summary>
        RJL PJL.QE
        {
            get
            {
                return JNK.I;
            }
        }

        /// <summary>
        /// A plain field bag created through the parameterless constructor. The outer class has no
        /// backing fields of its own, so each of its properties reads or writes one of these
        /// fields.
        /// </summary>
        public class FileSystemInfoRecord : HTB
        {
            public string I;
            public string Z;
            public string AB;
            public string BB;
            public DateTime cg;
            public DateTime ch;
            public DateTime ci;
            public NJL cj;
            public FileAttributes ck;
            public string CB;
            public bool cl;
            public long cm;

            public FileSystemInfoRecord()
            {
            }
        }
    }
}
