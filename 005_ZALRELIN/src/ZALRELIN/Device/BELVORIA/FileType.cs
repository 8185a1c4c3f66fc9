/*
 * Lists device file kinds as small integer codes. Masking Unknown (0x9) with FileMask (0x07) gives
 * 1, which equals File, so compare these values exactly.
 */
using System.IO;
using ZALRELIN.Device.BELVORIA.COM;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// Represents a type of file
    /// </summary>
    public enum FileType
    {
        File = 0x1,
        Folder = 0x2,
        BlockDevice = 0x3,
        CharDevice = 0x4,
        FIFO = 0x5,
        Link = 0x6,
        FileMask = 0x07,
        Socket = 0x8,
        Unknown = 0x9
    }    

   
}
