using System;
using System.IO;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The base device under a PodDevice: identity values read from the device, its configuration
    /// domains (CopyValue, between BeginCopyValue and EndCopyValue), its file system and its media
    /// database.
    /// </summary>
    internal interface IDevice : IDisposable
    {
        void BeginCopyValue();

        NSDictionary CopyValue(string domain);

        void EndCopyValue();

        string DeviceName { get; set; }

        string ProductType { get; }

        string Product { get; }

        int ProductMajor { get; }

        int ProductMinor { get; }

        string UDID { get; }

        string SerialNumber { get; }

        Version OSVersion { get; }

        bool Jailbreaked { get; }

        Capacitabilities Capacitabilities { get; }

        IFileSystem FileSystem { get; }

        IMediaDB MediaDB { get; }
    }

    internal enum OpenMode
    {
        ReadOnly,
        WriteNew,
    }

    /// <summary>
    /// Files of a base device, by full path.
    /// </summary>
    internal interface IFileSystem : IDisposable
    {
        Stream Open(string path, OpenMode mode);
    }
}
