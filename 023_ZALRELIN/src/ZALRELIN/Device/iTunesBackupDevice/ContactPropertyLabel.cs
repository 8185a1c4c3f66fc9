/*
 * Describes one contact field label that cannot change after construction: a numeric id, an
 * internal label name, a display name, the field type it applies to and its kind, such as User or
 * System.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class ContactPropertyLabel : IContactPropertyLabel
    {
        #region Fields
        private int id;
        private String dispName;
        private String labelName;
        private PropertyLabelType labelType;
        private PropertyLabelKind kind;
        #endregion

        #region Constructors

        public ContactPropertyLabel(int id, String labelName, String dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            this.id = id;
            this.labelName = labelName;
            this.dispName = dispName;
            this.labelType = labelType;
            this.kind = kind;
        }

        #endregion

        #region IContactPropertyLabel Members

        public int Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Name returns the display text; the internal name is LabelName, which is the value the
        /// name searches in ContactPropertyLabelList compare against.
        /// </summary>
        public String Name
        {
            get
            {
                return dispName;
            }
        }

        public String LabelName
        {
            get
            {
                return labelName;
            }
        }

        public PropertyLabelType LabelType
        {
            get
            {
                return labelType;
            }
        }

        public PropertyLabelKind Kind
        {
            get
            {
                return kind;
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Also yields the display name, so formatting a label as a string shows the display text
        /// rather than the internal name.
        /// </summary>
        public override String ToString()
        {
            return dispName;
        }

        #endregion
    }
}
