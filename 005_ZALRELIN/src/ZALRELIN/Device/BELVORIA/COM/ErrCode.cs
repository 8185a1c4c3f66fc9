/*
 * Holds integer codes for media tags, device file seek origins, file open modes and progress
 * phases that device file operations pass around.
 */
namespace ZALRELIN.Device.BELVORIA.COM
{
    /// <summary>
    /// Represents he different media extention type
    /// </summary>
    public enum MediaExtension
    {
        MP3 = 0x4D503320,
        MP4 = 0x4D503420
    }
    public enum emDevFileSeekType
    {
        emDevSeekSet = 0,
        emDevSeekCur = 1,
        emDevSeekEnd = 2
    };
    /// <summary>
    /// These values are not independent bits: emDevFileCreate (0x3) equals ReadOnly|Override
    /// (0x1|0x2), so compare them for equality rather than masking.
    /// </summary>
    public enum emDevFileOperateType
    {
        emDevFileReadOnly = 0x1,
        emDevFileOverride = 0x2,
        emDevFileCreate = 0x3,
        emDevFileAdditional = 0x5
    };

    public enum emProgress
    {
        emProgressCount = 0,
        emProgressCur = 1,
        emProgressEnd = 2, 
        emProgressCompressCount = 3,
        emProgressCompressCur = 4,
        emProgressCompressEnd = 5,
        emProgressUpdataing = 6,
        emProgressUpdataEnd = 7
    };
}
