/*
 * Read-only ABI view of one device file or folder: attributes, name, data string, length, creation
 * time and path type.
 */
namespace A
{
	class NokiaFileInfo : ABI
    {
        string fn;
        string data;
        BBI fileAtt;
        long len;
        System.DateTime cr_Date;
        NJL pathType;
        bool isRoot;

        #region Root Properties

        public BBI BB
        {
            get { return this.fileAtt; }
        }

        /// <summary>
        /// Z and FB both return the same data string.
        /// </summary>
        public string Z
        {
            get { return this.data; }
        }

        public string I
        {
            get { return this.fn; }
        }

        public long AB
        {
            get { return this.len; }
        }

        public System.DateTime DB
        {
            get { return this.cr_Date; }
        }

        /// <summary>
        /// No modification time is kept, so this is always DateTime.MinValue.
        /// </summary>
        public System.DateTime CB
        {
            get { return System.DateTime.MinValue; }
        }

        public string FB
        {
            get { return this.data; }
        }

        /// <summary>
        /// True only for NJL.Directory; every other path type counts as not a folder.
        /// </summary>
        public bool EB
        {
            get { return this.pathType == NJL.Directory; }
        }

        public bool GB
        {
            get { return isRoot; }
        }

        public NJL HB
        {
            get { return this.pathType; }
        }
        #endregion Root Properties
    }
}
