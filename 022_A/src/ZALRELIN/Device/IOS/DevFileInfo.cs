/*
 * Plain data holder for one device file entry: type, size, path, name, shortcut path and
 * timestamps.
 */
using System;
using ZALRELIN.Common;
using System.IO;

namespace ZALRELIN.Device.IOS
{
    class DevFileInfo
    {
        public FileType Type;
        public long Size;
        public string Path;
        public string Name;
        public string ShortCutPath;
        public DateTime createTime;
        public DateTime modifyTime;
    }
}
