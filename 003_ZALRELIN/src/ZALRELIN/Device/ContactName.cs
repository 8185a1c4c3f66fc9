/*
 * Holds a contact's first, middle and last name plus an optional stored full name, and builds a
 * display name from the parts when no full name is stored; the order of the parts depends on the
 * result of a native metrics call.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 联系人名称结构
    /// </summary>
    public struct ContactName
    {
        private string first;
        private string middle;
        private string last;
        private string full;

        /// <summary>
        /// Declared against the library path in iMobileDeviceLib; Full calls it only with
        /// SM_DBCSENABLED and only tests the result for nonzero.
        /// </summary>
        [DllImport(iMobileDeviceLib, ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern int GetSystemMetrics(int nIndex);

        private const int SM_DBCSENABLED = 42;

        private const string iMobileDeviceLib = "@executable_path/../MonoBundle/iMobileDevice.dylib";
        
        /// <summary>
        /// Chains with an empty middle name, so Full leaves out a middle part unless Middle is set
        /// later.
        /// </summary>
        public ContactName(string full, string firstName, string lastName)
            : this(full, firstName, string.Empty, lastName)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="firstName">名字</param>
        /// <param name="middleName">中间名</param>
        /// <param name="lastName">姓</param>
        public ContactName(string full, string firstName, string middleName, string lastName)
        {
            // Nulls become empty strings here, but the setters store whatever they get; Full still
            // copes, since string.Format writes a null argument as empty text.
            this.full = full != null ? full : string.Empty;
            this.first = firstName != null ? firstName : string.Empty;
            this.middle = middleName != null ? middleName : string.Empty;
            this.last = lastName != null ? lastName : string.Empty;
        }

        /// <summary>
        /// 名字
        /// </summary>
        public string First
        {
            get
            {
                return this.first;
            }
            set
            {
                this.first = value;
            }
        }

        /// <summary>
        /// 中间名
        /// </summary>
        public string Middle
        {
            get
            {
                return this.middle;
            }
            set
            {
                this.middle = value;
            }
        }

        /// <summary>
        /// 姓
        /// </summary>
        public string Last
        {
            get
            {
                return this.last;
            }
            set
            {
                this.last = value;
            }
        }

        /// <summary>
        /// Reads and writes the stored name directly, without the composed fallback that Full
        /// applies.
        /// </summary>
        public string FullInternal
        {
            get
            {
                return this.full;
            }
            set
            {
                this.full = value;
            }
        }

        /// <summary>
        /// 全名
        /// </summary>
        public string Full
        {
            get
            {
                if (!string.IsNullOrEmpty(this.full))
                {
                    return this.full;
                }
                // A nonzero result puts the last name first: last "Lee" and first "Ann" give "Lee
                // Ann", while a zero result gives "Ann Lee".
                if (GetSystemMetrics(SM_DBCSENABLED) != 0)
                {
                    if (!string.IsNullOrEmpty(this.middle))
                    {
                        return string.Format("{0} {1} {2}", this.last, this.middle, this.first).Trim();
                    }
                    // Trim drops the space left by an empty part: last "Lee" with an empty first
                    // gives "Lee".
                    return string.Format("{0} {1}", this.last, this.first).Trim();
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.middle))
                    {
                        return string.Format("{0} {1} {2}", this.first, this.middle, this.last).Trim();
                    }
                    return string.Format("{0} {1}", this.first, this.last).Trim();
                }
            }
            // Assigning null or empty makes the getter compose the name from the parts again.
            set
            {
                this.full = value;
            }
        }
    }
}
