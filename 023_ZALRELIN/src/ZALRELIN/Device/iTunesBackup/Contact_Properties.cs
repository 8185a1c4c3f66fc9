/*
 * Holds the list types behind each multi-valued contact field. PropertyList adds creation of new
 * items and explicit IContactPropertyList forwarding on top of DataItemList. NamedPropertyList and
 * NormalPropertyList add overloads that create an item and fill its name and value, with integer
 * labels turned into their decimal strings. The leaf lists add group membership checks,
 * convenience constructors and UpdateId, which renumbers one item found by its old id.
 */
using System;

using ZALRELIN.Device.iTunesBackup.Common;

namespace ZALRELIN.Device.iTunesBackup
{
    internal partial class Contact : DataItem<ContactRecord>, IContact
    {
        /// <summary>
        /// Generic base: T is the concrete property class and TI is the interface that callers see.
        /// owner is set only through the Contact constructor, which only GroupPropertyList uses.
        /// </summary>
        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : class, TI, IDataItem, new()
            where TI : class, IContactProperty
        {
            protected Contact owner;
            public PropertyList()
            {
            }

            public PropertyList(Contact owner) : this()
            {
                this.owner = owner;
            }

            #region IContactPropertyList<TI> Members

            /// <summary>
            /// Creates a default item and adds it through the overridable Add(T), so subclass
            /// overrides such as GroupPropertyList's also run for items made here.
            /// </summary>
            public virtual T Add()
            {
                T result = new T();
                this.Add(result);
                return result;
            }

            TI IContactPropertyList<TI>.Add()
            {
                return this.Add();
            }

            /// <summary>
            /// The explicit interface members forward to the inherited Find and RejectChanges,
            /// returning results under the TI type.
            /// </summary>
            TI IContactPropertyList<TI>.Find(int id)
            {
                return this.Find(id);
            }

            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }

            #endregion
        }

        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList
        {
            public GroupPropertyList(Contact owner) : base(owner)
            {
			}

			/// <summary>
			/// Stamps the list's contact on every incoming group item before storing it, so that
			/// GroupProperty.Name can resolve the group.
			/// </summary>
			public override void Add(GroupProperty item)
			{
				item.owner = this.owner;
 				base.Add(item);
			}

            /// <summary>
            /// Creates the item with this contact as owner and sets the group id. The Add override
            /// then sets the same owner again.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                GroupProperty item = new GroupProperty(this.owner);
                item.GroupId = groupid;
                this.Add(item);
                return item;
            }

            /// <summary>
            /// A linear scan that returns true at the first item with a matching GroupId. It
            /// returns false for an empty list.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (GroupProperty groupProperty in this)
                {
                    if (groupProperty.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
            where T : class, TI, new()
            where TI : class, INamedProperty
        {
            /// <summary>
            /// Returns the first item whose Name equals the argument under ordinal string
            /// comparison, or null if there is none.
            /// </summary>
            public TI FindByName(string name)
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
            #region INamedPropertyList<TI> Members

            /// <summary>
            /// Creates and adds a default item through PropertyList.Add(), then sets its name.
            /// </summary>
            public TI Add(string name)
            {
                TI item = this.Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// The label id becomes its decimal string, so 3 gives the name "3".
            /// </summary>
            public TI Add(int labelId)
            {
                return this.Add(labelId.ToString());
            }

            TI INamedPropertyList<TI>.Add(string name)
            {
                return this.Add(name);
            }

            TI INamedPropertyList<TI>.Add(int labelId)
            {
                return this.Add(labelId);
            }
            #endregion
        }

        internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
            where T : class, TI, new()
            where TI : class, IContactNormalProperty
        {
            /// <summary>
            /// Builds the item through Add(name), so it is already in the list when the value is
            /// set.
            /// </summary>
            public TI Add(string name, string value)
            {
                TI item = this.Add(name);
                item.Value = value;
                return item;
            }

            /// <summary>
            /// Works like Add(labelId), for example Add(1, "x") gives an item named "1" with value
            /// "x".
            /// </summary>
            public TI Add(int labelId, string value)
            {
                return this.Add(labelId.ToString(), value);
            }
        }

        internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList
        {
            #region IContactNormalPropertyList Members

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(string name, string value)
            {
                return this.Add(name, value);
            }

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(int labelId, string value)
            {
                return this.Add(labelId, value);
            }
            #endregion
        }

        /// <summary>
        /// UpdateId renumbers the item that currently has oldid. If no item has that id, nothing
        /// changes.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<IMAddressProperty, IContactIMProperty>, IContactIMPropertyList
        {
            public void UpdateId(int oldid, int newid)
            {
                IContactIMProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #region IContactIMPropertyList Members

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
            {
                return this.Add(name, value);
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
            {
                return this.Add(labelId, value);
            }
            #endregion
        }

        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList
        {
            public void UpdateId(int oldid, int newid)
            {
                IAddressProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
        }

        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList
        {
            /// <summary>
            /// Builds the StringProperty with its value before adding it, so the value is already
            /// set when the item enters the list.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                StringProperty sp = new StringProperty(value);
                this.Add(sp);
                return sp;
            }

            public void UpdateId(int oldid, int newid)
            {
                IContactProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
        }

        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
        {
            /// <summary>
            /// Uses the three-argument OrganizationProperty constructor, so department is left
            /// unset.
            /// </summary>
            public IOrganizationProperty Add(String name, String company, String title)
            {
                OrganizationProperty op = new OrganizationProperty(name, company, title);
                this.Add(op);
                return op;
            }

            public IOrganizationProperty Add(int labelId, String company, String title)
            {
                return Add(labelId.ToString(), company, title);
            }

            public void UpdateId(int oldid, int newid)
            {
                IContactProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
        }

        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList
        {
            #region IContactDatePropertyList Members

            /// <summary>
            /// Builds the DateProperty with its name and value, then adds it. The int overload
            /// below passes the label as its decimal string.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime value)
            {
                IContactDateProperty item = new DateProperty(name, value);
                this.Add(item);
                return item;
            }

            public IContactDateProperty Add(int labelId, DateTime value)
            {
                return this.Add(labelId.ToString(), value);
            }
            #endregion

            /// <summary>
            /// Same renumbering rule as the other lists: it finds the item by oldid and sets newid
            /// only if that item exists.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                IContactProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
        }
    }
}
