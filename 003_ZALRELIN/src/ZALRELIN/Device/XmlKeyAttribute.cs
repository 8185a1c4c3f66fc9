/*
 * Marks a field or property as a key or, with false, explicitly as not a key; applying it without
 * arguments means key.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 指定字段或属性是主键
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class XmlKeyAttribute : Attribute
    {
        /// <summary>
        /// Can also be set through Key after construction, as in [XmlKey(Key = false)].
        /// </summary>
        private bool isKey;

        /// <summary>
        /// 指定字段或属性是主键
        /// </summary>
        public XmlKeyAttribute()
        {
            this.isKey = true;
        }

        /// <summary>
        /// 指定字段或属性是否主键
        /// </summary>
        public XmlKeyAttribute(bool key)
        {
            this.isKey = key;
        }

        /// <summary>
        /// 获取或设置字段或属性是否主键
        /// </summary>
        public bool Key
        {
            get
            {
                return this.isKey;
            }
            set
            {
                this.isKey = value;
            }
        }
    }
}
