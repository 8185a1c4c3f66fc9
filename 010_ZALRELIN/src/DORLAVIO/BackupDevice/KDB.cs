using System;
using System.ComponentModel;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Application serializable object
    /// </summary>
    internal class KDB : UEB
    {
        /// <summary>
        /// identity of the file
        /// </summary>
        public int Id;

        /// <summary>
        /// Application identifier
        /// </summary>
        public string PackageName;

        /// <summary>
        /// User view name
        /// </summary>
        public string DisplayName;

        /// <summary>
        /// Application's version
        /// </summary>
        public string Version;

        /// <summary>
        /// Version's code
        /// </summary>
        public int VersionCode;

        /// <summary>
        /// Cache's size
        /// </summary>
        public long CacheSize;

        /// <summary>
        /// Sizes of data
        /// </summary>
        public long DataSize;

        /// <summary>
        /// Needed memory
        /// </summary>
        public long Memory;

        /// <summary>
        /// Flag is system
        /// </summary>
        public bool IsSystem;

        /// <summary>
        /// Key and value pairs for each permission.
        /// </summary>
        public LDB[] Permissions;
    }
}
