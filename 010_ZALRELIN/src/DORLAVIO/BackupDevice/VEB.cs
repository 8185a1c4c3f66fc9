/*
 * A serialized music file that adds an id, duration, artist, album, genre and year to the media
 * file fields; DefaultValue(0) marks zero as the default for Year.
 */
using System.ComponentModel;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Music serial object
    /// </summary>
    internal class VEB : UEB
    {
        public long Id;
        public double Duration;
        public string Artist;
        public string Album;
        public string Genre;
        [DefaultValue(0)]
        public int Year;
    }
}
