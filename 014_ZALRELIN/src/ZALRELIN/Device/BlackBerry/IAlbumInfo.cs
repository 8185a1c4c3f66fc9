/*
 * Defines an album's read-only id, photo count and kind, along with a settable title and the two
 * possible album kinds.
 */
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry
{
    public interface IAlbumInfo
    {
        int Id { get; }
        string Title { get; set; }
        int PhotoCount { get; }
        AlbumKind Kind { get; }
    }
    [Obfuscation]
    public enum AlbumKind
    {
        Real,
        Virtual
    }
}
