/*
 * Immutable playlist record that pairs a numeric id with a title and exposes both through KDI and
 * the title and id interfaces; WQG stores and searches these.
 */
using ZALRELIN.VirtualFS;

namespace A
{
    internal class XQG : KDI, IRecordTitle, UBI
    {
        private long id;
        private string title;

        public XQG(long id, string title)
        {
            this.id = id;
            this.title = title;
        }

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public long TB
        {
            get
            {
                return this.id;
            }
        }
    }
}
