using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// EncodeClipTime under its obfuscated name: start (I) and length (Z) of the part to convert,
    /// in seconds; a length of 0 means the whole input.
    /// </summary>
    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential)]
    public struct IQM
    {
        public double I;
        public double Z;

        public IQM(double start, double length)
        {
            this.I = start;
            this.Z = length;
        }
    }
}
