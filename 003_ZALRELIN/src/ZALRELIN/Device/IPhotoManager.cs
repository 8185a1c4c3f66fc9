using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IPhotoManager
    {
        IPhotoFolderList Folders { get; }
        int PhotoCount { get; }
    }
}
