/*
 * Reads a directory path from GMK.Z.Z.BB once, when the class is first used, and creates that
 * directory if it does not exist yet.
 */
using System.IO;

namespace A
{
    internal static class BRG
    {
        public static readonly string I;

        static BRG()
        {
            BRG.I = GMK.Z.Z.BB;
            bool flag = !Directory.Exists(BRG.I);
            if (flag)
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(BRG.I);
            }
        }
    }
}
