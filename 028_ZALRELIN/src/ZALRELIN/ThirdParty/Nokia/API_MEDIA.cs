using System.Runtime.InteropServices;
using System.Security;

namespace ZALRELIN.ThirdParty.Nokia
{
    #region API_MEDIA
    /// <summary>
    /// Field order and types must match the native media structure. Strings travel as UTF-16
    /// pointers.
    /// </summary>
    struct API_MEDIA
    {
        /// <summary>
        /// 结构体大小。
        /// </summary>
        public int iSize;

        /// <summary>
        /// 存储类型
        /// </summary>
        public int iMedia;

        /// <summary>
        /// 描述。
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrDescription;

        /// <summary>
        /// 状态
        /// </summary>
        public int iState;

        /// <summary>
        /// 可选内容类型。
        /// </summary>
        public int iOptions;

        /// <summary>
        /// 最大内存容量，按KB计算。
        /// </summary>
        public int iMediaData;

        /// <summary>
        /// 介质位置。
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrID;
    }
    #endregion
}
