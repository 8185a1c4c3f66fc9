/*
 * Adds folder, thumbnail name, width, height and utitype fields to the base note attachment
 * record.
 */
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Base
{
    public class BaseIOSNoteAttachmentRecord : BaseNoteAttachmentRecord
    {
        public string folder;
        public string thumbname;
        public int width;
        public int height;
        public string utitype;
    }
}
