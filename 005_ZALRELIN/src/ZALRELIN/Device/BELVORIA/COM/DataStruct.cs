/*
 * Declares the fixed-layout records and codes that scan and recovery code exchanges with native
 * code. Photo/video and recording entries carry their strings as fixed-size inline character
 * buffers. Further enums name the kinds of scan callback and the B-tree page types.
 */
using System.Runtime.InteropServices;
namespace ZALRELIN.Device.BELVORIA.COM
{
    #region Structure and EnNum for scan and DB recG
    #region Scan Data

    public enum emPhotodbDataType
    {
        emPhotoAll = 0,     // 获取全部信息
        emCamPhoto = 1,     // 视频
        emPhotoLib = 2      // 图片
    };

    /// <summary>
    /// Sequential layout fixes the field order, and the native side must use the same order.
    /// szLocate reserves 304 characters inline, so a longer path is cut to 303 characters when
    /// marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PhotoVedio
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 304)]
        public string szLocate;		        // 存储视频路径
        public int iType;		                // 用来区分存储分类
        public int iLocateID;                   // 用来存储LocateID
        public ulong iFilesize;		            // 存储视频或图片的大小
    };

    /// <summary>
    /// 用来存储录音信息的结构。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct RecordingInfo
    {
        /// <summary>
        /// Under CharSet.Ansi the three string buffers hold 16, 16 and 256 single-byte characters
        /// inline, and each keeps one slot for the terminator.
        /// </summary>
        public uint ulID;
        public float fLengthTime;       //录音档时间长度
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szDate;           //录音档日期
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szTime;           //录音档时间
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szLocation;       //存储时的路径名
    }
    #endregion
    #endregion

    public enum ScanBackType
    {
        ScanData = 0,
        ScanProgress = 1,
    }

    public enum Btreetype
    {
        DatatreeLeaf = 13,
        DatatreeInternal = 5,
        IndextreeLeaf = 10,
        IndextreeInternal = 2,
    }
    
}
