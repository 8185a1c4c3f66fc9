/*
 * A contact group entry as stored by KI, with id, name, display name, category and source. Every
 * field is set once in the constructor and exposed read-only. GE and ToString return the display
 * name, while SH returns the name that KI's name lookup compares against.
 */
namespace A
{
    internal class LI : YKH
    {
        private int id;
        private string name;
        private string displayName;
        private ALH category;
        private ZKH source;
        public LI(int id, string name, string displayName, ALH category, ZKH source)
        {
            this.id = id;
            this.name = name;
            this.displayName = displayName;
            this.category = category;
            this.source = source;
        }
        public override string ToString()
        {
            return this.displayName;
        }

        #region YKH Members
        public int WC
        {
            get
            {
                return this.id;
            }
        }

        public string GE
        {
            get
            {
                return this.displayName;
            }
        }

        public string SH
        {
            get
            {
                return this.name;
            }
        }

        public ALH TH
        {
            get
            {
                return this.category;
            }
        }

        public ZKH NH
        {
            get
            {
                return this.source;
            }
        }
        #endregion
    }
}
