namespace A
{
    using System;
    using System.IO;

    /// <summary>
    /// Stands where the assembly's unpacker of its hidden string table was (ResourceDecoder.cs,
    /// left out). The table stays encoded (project rule): nothing here decodes it, so
    /// ResourceStrings cannot be read and every packet text taken from it throws.
    /// </summary>
    internal class ResourceDecoder
    {
        internal static byte[] Read(long key, Stream input)
        {
            throw new NotSupportedException("The string table is not decoded.");
        }
    }
}
