using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFavoriteItem
    {
        object FolderId { get; }
        object MediaId { get; }
        object Id { get; }
    }
}
