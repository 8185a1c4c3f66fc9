using System;
using System.IO;

namespace A
{
    /// <summary> Represents a file found in the backup manifest. </summary>
    #region Class VNB
    public class VNB
    {
        /// <summary> Initializes a new instance of the <see cref="VNB" />
        /// class. </summary>
        /// <param name="Size"> The size property value. </param>
        /// <param name="ModifiedTicks"> The modified ticks. </param>
        /// <param name="RelativePath"> The relative path property value. </param>
        /// <param name="Hash"> The hash property value. </param>
        /// <param name="Exists"> The exists. </param>
        public VNB(
            int Size, int ModifiedTicks, string RelativePath, string Hash, bool Exists)
            :
            this(Size, ModifiedTicks, RelativePath, Hash, Exists, false, false, false) { }

        /// <summary> Initializes a new instance of the
        /// <see cref="VNB" /> class. </summary>
        /// <param name="Size"> The size property value. </param>
        /// <param name="ModifiedTicks"> The modified ticks. </param>
        /// <param name="RelativePath"> The relative path property value. </param>
        /// <param name="Hash"> The hash property value. </param>
        /// <param name="Exists"> The exists. </param>
        /// <param name="IsPerSession"> The is per session property value. </param>
        /// <param name="IsGenericFileNamedByHash"> The is generic file named by
        /// hash property value. </param>
        /// <param name="IsFileInFilesDomain"> The is file in the files domain
        /// property value. </param>
        public VNB(int Size, int ModifiedTicks, string RelativePath, string Hash,
         bool Exists, bool IsPerSession, bool IsGenericFileNamedByHash,
         bool IsFileInFilesDomain)
        {
            // The flags from the shorter constructor arrive as false. IsSelected and
            // IsStaticAssets are not taken from any argument and start as false.
            size = Size;
            modifiedTicks = ModifiedTicks;
            relativePath = RelativePath;
            hash = Hash;
            exists = Exists;
            isPerSession = IsPerSession;
            isGenericFileNamedByHash = IsGenericFileNamedByHash;
            isFileInFilesDomain = IsFileInFilesDomain;
            // Set once from the path's extension, compared without case and without the leading
            // dot; it is never recomputed, so it cannot follow later changes. A path with no
            // extension yields an empty string here, and a null path throws before the comparison
            // can run.
            isIconsStateApplicationPlist =
             NOB.I(12903).Equals(Path.GetExtension(RelativePath).TrimStart('.'),
             StringComparison.OrdinalIgnoreCase);
        }

        /// <summary> Gets the Size property value. </summary>
        public int Size
        {
            // Plain int, so a size beyond int.MaxValue cannot be held here.
            get { return size; }
        }

        /// <summary> Gets the modified ticks. </summary>
        public int ModifiedTicks
        {
            // Also an int; the unit of the ticks is not fixed by this class.
            get { return modifiedTicks; }
        }

        /// <summary> Gets or sets whether the file is selected. </summary>
        public bool IsSelected
        {
            get { return selected; }
            // Only code in this assembly can change the selection; outside callers can read it but
            // not set it.
            internal set { selected = value; }
        }

        /// <summary> Gets the relative path property value. </summary>
        public string RelativePath
        {
            get { return relativePath; }
        }

        /// <summary> Gets or sets the hash property value. </summary>
        public string Hash
        {
            get { return hash; }
            // Only code in this assembly can replace the hash; outside callers see a value that
            // stays fixed after construction.
            internal set { hash = value; }
        }

        /// <summary> Gets the Exists property value. </summary>
        public bool Exists
        {
            get { return exists; }
        }

        /// <summary> Gets or sets the IsPerSession property value. </summary>
        public bool IsPerSession
        {
            get { return isPerSession; }
            // Unlike the other flags taken by the constructor, this one can be changed by any
            // caller after construction.
            set { isPerSession = value; }
        }

        /// <summary> Gets the is generic file named by hash property
        /// value. </summary>
        public bool IsGenericFileNamedByHash
        {
            get { return isGenericFileNamedByHash; }
        }

        /// <summary> Gets or sets the IsStaticAssets property value.
        /// </summary>
        public bool IsStaticAssets
        {
            get { return isStaticAssets; }
            set { isStaticAssets = value; }
        }

        /// <summary> Gets the is file in the files domain property value.
        /// </summary>
        public bool IsFileInFilesDomain
        {
            get { return isFileInFilesDomain; }
        }

        /// <summary> Gets a value indicating whether this
        /// IsIconsStateApplicationPlist property value. </summary>
        public bool IsIconsStateApplicationPlist
        {
            get { return isIconsStateApplicationPlist; }
        }

        #region Fields
        /// <summary> The size property value. </summary>
        private int size;

        /// <summary> The modified ticks. </summary>
        private int modifiedTicks;

        /// <summary> The relative path property value. </summary>
        private string relativePath;

        /// <summary> The hash property value. </summary>
        private string hash;

        /// <summary> The exists. </summary>
        private bool exists;

        ///<summary> Internal storage for the IsSelected
        ///property value. </summary>
        private bool selected;

        /// <summary> The is per session property value. </summary>
        private bool isPerSession;

        /// <summary> The is generic file named by hash property
        /// value. </summary>
        private bool isGenericFileNamedByHash;

        /// <summary> The is file in the files domain property value. </summary>
        private bool isFileInFilesDomain;

        /// <summary> Backing store for the IsStaticAssets property
        /// value. </summary>
        private bool isStaticAssets;

        ///<summary> Backing store for the IsIconsStateApplicationPlist
        ///property value. </summary>
        private bool isIconsStateApplicationPlist;
        #endregion Fields
    }
    #endregion Class VNB
}
