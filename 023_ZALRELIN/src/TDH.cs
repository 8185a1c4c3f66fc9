using System;
using System.Text;
using System.IO;
using System.Reflection;


internal class TDH
{
    internal static readonly byte[] Data;
    static TDH()
    {
        if (Data == null)
        {
            string _resourceName = "aVR1bmVzQmFja3VwRGV2aWNlJA==";

            byte[] _decoded = System.Convert.FromBase64String(_resourceName);
            _resourceName = System.Text.Encoding.UTF8.GetString(_decoded, 0, _decoded.Length);
            Stream _stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(_resourceName);
            Data = SDH.I(97L, _stream);
        }
    }

    /// <summary>
    /// Gets decoded and interned string.
    /// </summary>
    /// <param name="index">start position in data and length of Char and encoding type in prefixed Int32</param>
    /// <returns>Intern string</returns>
    internal static string I(int index)
    {
        int _len = 0;
        // A clear top bit marks a one-byte prefix holding the length 0–127, e.g. 0x0A gives 10
        // bytes, which is five UTF-16 characters.
        if ((Data[index] & 0x80) == 0)
        {
            _len = Data[index];
            index++;
        }
        else if ((Data[index] & 0x40) == 0)
        {
            // Top bits 10 mark a two-byte big-endian prefix, e.g. 0x81 0x2C gives (0x01 << 8) |
            // 0x2C = 300.
            _len = (Data[index] & ~0x80) << 8;
            _len |= Data[index + 1];
            index += 2;
        }
        else
        {
            // Top bits 11 mark a four-byte big-endian prefix, with both flag bits cleared.
            _len = (Data[index] & ~0xC0) << 24;
            _len |= Data[index + 1] << 16;
            _len |= Data[index + 2] << 8;
            _len |= Data[index + 3];
            index += 4;
        }
        
        if (_len < 1)
        {
            return string.Empty;
        }
        // The length counts bytes, not characters, and interning makes repeated reads of one
        // offset return the same string instance.
        string _result = System.Text.Encoding.Unicode.GetString(Data, index, _len);
        return string.Intern(_result);
    }
}
