/*
 * Holds the figures for one storage area: capacity, free and used byte counts, a PXH type and a
 * name. The type is fixed at construction, the category is always Local, and the byte counts are
 * set by the owner. The class does not check that free and used add up to capacity.
 */
namespace A
{
    using System;
    
    
    /// <summary>存储空间</summary>
    public class StorageSpaceInfo : WEI
    {
        
        private System.Int64 capacity;
        
        private System.Int64 freeSpace;
        
        private System.Int64 usedSpace;

        private PXH storageType;

        private XEI category;

        /// <summary>
        /// Starts as an empty string, but the constructor overwrites it with the given name, which
        /// may be null.
        /// </summary>
        private System.String name = System.String.Empty;
        
        public StorageSpaceInfo(PXH I, System.String Z)
        {
            storageType = I;
            name = Z;
            // Every instance gets the Local category, and no member changes it later.
            category = XEI.Local;
        }
        
        /// <summary>存储器容量(字节数)</summary>
        public System.Int64 I
        {
            get
            {
                return capacity;
            }
            set
            {
                capacity = value;
            }
        }
        
        /// <summary>可用的存储器容量(字节数)</summary>
        public System.Int64 Z
        {
            get
            {
                return freeSpace;
            }
            set
            {
                freeSpace = value;
            }
        }
        
        /// <summary>已用的存储器容量(字节数)</summary>
        public System.Int64 AB
        {
            get
            {
                return usedSpace;
            }
            set
            {
                usedSpace = value;
            }
        }
        
        /// <summary>存储空间类型</summary>
        public PXH BB
        {
            get
            {
                return storageType;
            }
        }
        
        /// <summary>存储空间名称</summary>
        public System.String CB
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        
        /// <summary>存储空间分类</summary>
        public XEI DB
        {
            get
            {
                return category;
            }
        }
        
        /// <summary>是否支持批量写入</summary>
        public System.Boolean EB
        {
            // Always true for every instance.
            get
            {
                return true;
            }
        }
    }
}
