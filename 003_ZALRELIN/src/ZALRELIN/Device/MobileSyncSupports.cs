namespace ZALRELIN.Device
{
    using System;
    
    /// <summary>
    /// 表示指定支持操作的方式。
    /// </summary>
    [Flags]
    public enum MobileSyncSupports
    {
        /// <summary>
        /// No one-shot load or save supported.
        /// </summary>
        None=0 ,
        /// <summary>
        /// 支持一次性加载。
        /// </summary>
        Read = 0x01,

        /// <summary>
        /// 支持一次性保存。
        /// </summary>
        Write = 0x02,

        /// <summary>
        /// 支持一次性加载和保存。
        /// </summary>
        ReadWrite = Read | Write,
    }

}
