/*
 * Holds one artwork image's settable values (size, padding, offset, identifiers, byte size and
 * file path) as plain properties with no logic or checks.
 */
namespace iPodDevice.VirSystem
{
    class ArtworkFormat
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int WidthPading { get; set; }

        public int HeigthPading { get; set; }

        public int Offset { get; set; }

        public long Artworkpid { get; set; }

        public int ArtworkID { get; set; }

        public int ImageSize { get; set; }

        public string ArtworkFilePath { get; set; }

        public int CollerationID { get; set; }
    }
}
