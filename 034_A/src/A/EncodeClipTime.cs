using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// The obfuscated copy of Syromex.Multimedia.Converter.EncodeClipTime: start (I) and length (Z) of the part to convert,
    /// in seconds; a length of 0 means the whole input.
    /// </summary>
    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential)]
    public struct EncodeClipTime
    {
        public double I;
        public double Z;

        public EncodeClipTime(double start, double length)
        {
            this.I = start;
            this.Z = length;
        }
    }
}
