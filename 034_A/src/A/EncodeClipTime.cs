using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// The obfuscated copy of Syromex.Multimedia.Converter.EncodeClipTime: start and length of the part to convert,
    /// in seconds; a length of 0 means the whole input.
    /// </summary>
    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential)]
    public struct EncodeClipTime
    {
        public double Start;
        public double Length;

        public EncodeClipTime(double start, double length)
        {
            this.Start = start;
            this.Length = length;
        }
    }
}
