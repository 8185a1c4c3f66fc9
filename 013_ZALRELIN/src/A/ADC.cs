/*
 * Loads a read-only list of media files from a source TZB and exposes it through the module
 * interfaces. The constructor creates two collections that belong to this instance and a fixed
 * list of 19 extensions. On load, XQ asks the source for its VC file list, clears both collections
 * and adds a DDC to mediaItems for each path whose extension is in that list. BDC is the typed DDC
 * list behind JN, and its explicit HDI members forward to the base list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace A
{
    internal class ADC : QUB, IMediaModule, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport
    {
        #region fields(4)

        /// <summary>
        /// The source given at construction: XQ reads its VC file list, HC reads its SC screen size
        /// and PS returns it.
        /// </summary>
        private TZB source;

        private BDC mediaItems;

        private LDC otherItems;

        /// <summary>
        /// XQ matches against this list after lowering each file's extension, and Path.GetExtension
        /// keeps the leading dot, so a file named Clip.MP4 is looked up as ".mp4".
        /// </summary>
        private List<string> extensions;

        #endregion fields

        #region Constructors(1)

        /// <summary>
        /// Both collections get this module as owner, and the extension list is filled once here;
        /// the shown code never changes it afterwards.
        /// </summary>
        public ADC(TZB source)
        {
            this.source = source;
            mediaItems = new BDC(this);
            otherItems = new LDC(this);
            extensions = new List<string>();
            List<string> list = extensions;
            string[] array = new string[19];
            array[0] = LFC.I(14787);
            array[1] = LFC.I(14796);
            array[2] = LFC.I(14805);
            array[3] = LFC.I(14814);
            array[4] = LFC.I(14823);
            array[5] = LFC.I(14832);
            array[6] = LFC.I(14843);
            array[7] = LFC.I(14852);
            array[8] = LFC.I(14859);
            array[9] = LFC.I(14870);
            array[10] = LFC.I(14879);
            array[11] = LFC.I(14888);
            array[12] = LFC.I(14897);
            array[13] = LFC.I(14906);
            array[14] = LFC.I(14915);
            array[15] = LFC.I(14924);
            array[16] = LFC.I(14933);
            array[17] = LFC.I(14942);
            array[18] = LFC.I(14951);
            list.AddRange(array);
        }

        #endregion Constructors

        #region Methods(11)

        public TZB PS
        {
            get
            {
                return source;
            }
        }

        public KCI SK
        {
            get
            {
                return otherItems;
            }
        }

        public HDI JN
        {
            get
            {
                return mediaItems;
            }
        }

        /// <summary>
        /// TK, UK and VK always return null, so this module supplies none of these JDI lists.
        /// </summary>
        public JDI TK
        {
            get
            {
                return null;
            }
        }

        public JDI UK
        {
            get
            {
                return null;
            }
        }

        public JDI VK
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the list that XQ matches against.
        /// </summary>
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
                // A new set of parameters is built on every read from the source's current screen
                // size.
                return RQI.AB(source.SC.ScreenSize, ZALRELIN.Device.MediaType.Media, TUD.All);
            }
        }

        public WXH IC
        {
            get
            {
                return WXH.CreateVideoThumbnailStatusType;
            }
        }

        /// <summary>
        /// Returns false and leaves both collections as they were when source.VC does not hold;
        /// otherwise it rebuilds them and returns true.
        /// </summary>
        protected override bool XQ(ITK task, object state)
        {
            if (this.source.VC)
            {
                ((ZALRELIN.Device.DataItemList<HDC, LCI>)otherItems).Clear();
                // Both lists are cleared before the refill, so loading twice does not add each
                // file twice.
                mediaItems.Clear();
                List<string> vCFilesList = this.source.VC.I(true);
                for (int i = 0; i < vCFilesList.Count; i++)
                {
                    if (extensions.Contains(System.IO.Path.GetExtension(vCFilesList[i]).ToLower()))
                    {
                        // The index is the file's position in the full VC list, not among the
                        // matches; for example, if only the third path has a listed extension, its
                        // DDC gets 2.
                        DDC dDC = new DDC(vCFilesList[i], i);
                        mediaItems.Add(dDC);
                    }
                }
                return true;
            }
            return false;
        }

        public DHK BB
        {
            get
            {
                // Always reports read-only; nothing in this module writes back to the source.
                return DHK.ReadOnly;
            }
        }

        #endregion Methods
    }
    internal class BDC : ZALRELIN.Device.DataItemList<DDC, IDI>, HDI, HWH, System.Collections.IEnumerable, System.Collections.ICollection
    {
        #region Constructors(1)

        public BDC(ADC owner)
        {
            this.owner = owner;
        }

        #endregion Constructors

        #region Methods(6)

        public ADC NHB
        {
            get
            {
                return this.owner;
            }
        }

        /// <summary>
        /// These explicit HDI members let callers work with IDI items while the base list stores
        /// DDC, and each one only forwards to the base list.
        /// </summary>
        bool HDI.QN(IDI item)
        {
            return base.Contains(item);
        }

        void HDI.Clear()
        {
            base.Clear();
        }

        bool HDI.RN(IDI item)
        {
            return base.Remove(item);
        }

        void HDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IDI HDI.this[int index]
        {
            get
            {
                return base[index];
            }
        }
        #endregion Methods

        // Fields(1)

        private ADC owner;
    }
}
