/*
 * Immutable description of a contact property label: a numeric id, a lookup key, a display name,
 * and KZH kind and JZH scope values. All are set in the constructor and exposed read-only.
 * ContactPropertyLabelList tests kind and scope as bit flags when matching.
 */
namespace A
{
    internal class ContactPropertyLabel : IZH
    {
        #region Private Variable
        private int id;
        private string key;
        private string name;
        private KZH kind;
        private JZH scope;
        #endregion

        #region Constructors
        public ContactPropertyLabel( int id, string key, string name, KZH kind, JZH scope )
        {
            this.id = id;
            this.key = key;
            this.name = name;
            this.kind = kind;
            this.scope = scope;
        }
        #endregion

        #region Implementation of System.Object
        public override string ToString()
        {
            // Returns the display name, so a label bound to a list or combo box shows BE.
            return this.name;
        }
        #endregion

        #region Properties
        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IRecord
        public int TB
        {
            get { return this.id; }
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IFileLabel
        public string BE
        {
            get { return this.name; }
        }

        /// <summary>
        /// Lookup key compared case-insensitively by ContactPropertyLabelList; this is separate from the display name
        /// BE.
        /// </summary>
        public string AJ
        {
            get { return this.key; }
        }

        /// <summary>
        /// Kind flags. The list matches them with &amp; in key and kind searches, and with == in id
        /// lookups.
        /// </summary>
        public KZH BJ
        {
            get { return this.kind; }
        }

        public JZH VI
        {
            get { return this.scope; }
        }
        #endregion
        #endregion
    }
}
