using System.IO;
using System.Text;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Kind of a backup record, numbered as the flags column of Manifest.db.
    /// </summary>
    public enum MbdbFileType
    {
        File = 1,
        Folder = 2,
        Symlink = 4,
    }

    /// <summary>
    /// Data protection class of a backed-up file. Folders and links carry none (0); class 3 lets
    /// the file be read after the first unlock, class 4 always.
    /// </summary>
    public enum MbdbProtectionClass : byte
    {
        Normal = 0,
        Link = 0,
        Protection3 = 3,
        AccessAfterFirstUserAuth = 3,
        Protection4 = 4,
    }

    /// <summary>
    /// Index of the class description in a record's keyed archive: after the folder's three
    /// objects, or after the file's four (with its digest or link target).
    /// </summary>
    public enum MbdbFileClass
    {
        Folder = 3,
        File = 4,
    }
}

namespace ZALRELIN.Common.Primitives
{
    /// <summary>
    /// A BinaryReader whose 16-bit integers are big-endian, as the manifest records store them.
    /// </summary>
    public class BEBinaryReader : BinaryReader
    {
        public BEBinaryReader(Stream input, Encoding encoding)
            : base(input, encoding)
        {
        }

        public override ushort ReadUInt16()
        {
            byte[] data = ReadBytes(2);
            if (data.Length < 2)
                throw new EndOfStreamException();
            return (ushort)((data[0] << 8) | data[1]);
        }
    }
}
