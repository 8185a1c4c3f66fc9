/*
 * Enumerations for photo support, image orientation, EXIF tags and value types, drive letters and
 * library kinds.
 */
namespace ZALRELIN.Device
{
    public enum PhotoSupportedTypes
    {
        Photo = 4097
    }

    /// <summary>
    /// Values 1 to 8 follow the EXIF Orientation tag numbering; 0 marks a missing value.
    /// </summary>
    internal enum ImageOrientation
    {
        Undefined = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        LeftTop = 5,
        RightTop = 6,
        RightBottom = 7,
        LeftBottom = 8
    }

    /// <summary>
    /// Holds both EXIF tag ids (274, 306, 36867) and TIFF field type codes (1 to 4) in one enum.
    /// </summary>
    internal enum ExifProperty
    {
        Orientation = 274,
        DateTime = 306,
        DateTimeOriginal = 36867,
        AsciiType = 2,
        LongType = 4,
        ByteType = 1,
        ShortType = 3
    }

    /// <summary>
    /// Each letter equals 'A' plus its value, so D is 3; None is -1.
    /// </summary>
    internal enum DriveLetter
    {
        None = -1,
        A = 0,
        B = 1,
        C = 2,
        D = 3,
        E = 4,
        F = 5,
        G = 6,
        H = 7,
        I = 8,
        J = 9,
        K = 10,
        L = 11,
        M = 12,
        N = 13,
        O = 14,
        P = 15,
        Q = 16,
        R = 17,
        S = 18,
        T = 19,
        U = 20,
        V = 21,
        W = 22,
        X = 23,
        Y = 24,
        Z = 25
    }

    internal enum LibraryKind
    {
        Local = 0,
        Backup = 1
    }
}
