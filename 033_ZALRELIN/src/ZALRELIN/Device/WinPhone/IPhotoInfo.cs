/*
 * Read-only description of one photo (id, title, path, byte size, creation time), plus a selector
 * choosing camera or all photos.
 */
using System;

namespace ZALRELIN.Device.WinPhone
{
    public interface IPhotoInfo
    {
        int Id { get; }
        string Title { get; }
        string Path { get; }
        long Size { get; }
        DateTime CreateTime { get; }
    }
    public enum PhotoType
    {
        Camera,
        /// <summary>
        /// 所有照片
        /// </summary>
        AllPhotos
    }
}
