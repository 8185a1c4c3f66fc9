/*
 * Declares a read-only description of a media item: its id, title, path, size, creation time and
 * whether it is a photo or a video.
 */
using System;
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry
{
    [Obfuscation]
    public enum PhotoType
    {
        Photo,
        Video
    }

    public interface IPhotoInfo
    {
        int Id { get; }
        string Title { get; }
        string Path { get; }
        long Size { get; }
        DateTime CreateTime { get; }
        PhotoType Type { get; }
    }
}
