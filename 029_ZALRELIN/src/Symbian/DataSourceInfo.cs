/*
 * Describes one data source: a numeric id, an internal name, a display name, the KZH type flags it
 * belongs to and a JZH mode. The constructor sets all of them once, and they are exposed only
 * through read-only properties. ToString and BE both return the display name.
 */
using A;

namespace Symbian
{
    internal class DataSourceInfo : IZH
    {
        private int id;
        private string displayName;
        private string name;
        private KZH sourceTypes;
        private JZH mode;

        /// <summary>
        /// The parameter order is name before displayName, while BE returns displayName and AJ
        /// returns name.
        /// </summary>
        public DataSourceInfo(int id, string name, string displayName, KZH sourceTypes, JZH mode)
        {
            this.id = id;
            this.name = name;
            this.displayName = displayName;
            this.sourceTypes = sourceTypes;
            this.mode = mode;
        }

        public override string ToString()
        {
            return displayName;
        }

        public int TB
        {
            get
            {
                return id;
            }
        }

        public string BE
        {
            get
            {
                return displayName;
            }
        }

        public string AJ
        {
            get
            {
                return name;
            }
        }

        public KZH BJ
        {
            get
            {
                return sourceTypes;
            }
        }

        public JZH VI
        {
            get
            {
                return mode;
            }
        }
    }
}
