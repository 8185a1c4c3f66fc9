/*
 * Wraps one contact record (NEB) and keeps its thirteen multi-valued fields in typed lists of item
 * objects, each item holding one sub-record. The fields are groups, phone numbers, emails, IM
 * addresses, SIP entries, addresses, organizations, websites, nicknames, notes, dates, related
 * names and social profiles. Loading a record spreads its arrays out into the lists, and reading
 * BT gathers the lists back into the record's arrays, so the lists are the working copy. Scalar
 * properties read and write fields of the record returned by BT. The OHB event of every list is
 * routed to one handler, and AU commits the entry together with all its lists.
 */
using System;
using System.Collections.Generic;
using A;

namespace A
{
    /// <summary>
    /// 联系人组
    /// </summary>
    class ContactEntry:DeviceObject<NEB>,PZH,QZH,IDeviceItem,IIntIdentifiable,GZH,ISyncItem
    {
        /// <summary>
        /// Owning store; group items reach it through their contact to turn a group id into a group
        /// name.
        /// </summary>
        ContactStore app;
        #region 关联集合
        /// <summary>
        /// One list per multi-valued field. All thirteen are created in the first constructor and
        /// are not reassigned anywhere in this class, so the handlers hooked in AttachEvents stay
        /// on the same list objects.
        /// </summary>
        GroupPropertyList groups;
        NormalPropertyList phoneNumbers;
        NormalPropertyList emails;
        AddressPropertyList addresses;
        NormalPropertyList websites;
        IMPropertyList imAddresses;
        OrganizationPropertyList organizations;
        DatePropertyList dates;
        StringPropertyList nickNames;
        StringPropertyList notes;
        NormalPropertyList sips;
        NormalPropertyList relatedNames;
        IMPropertyList socialProfiles;
        #endregion
        public ContactEntry( ContactStore iTunesApp ):base()
		{
            this.app = iTunesApp;

            // Only the group list gets a back-reference to this entry, because group items need it
            // to look up their names; the other lists are created without one.
            groups = new GroupPropertyList( this );
            emails = new NormalPropertyList();
            phoneNumbers = new NormalPropertyList();
            imAddresses = new IMPropertyList();
            sips = new NormalPropertyList();
            addresses = new AddressPropertyList();
            organizations = new OrganizationPropertyList();
            websites = new NormalPropertyList();
            nickNames = new StringPropertyList();
            notes = new StringPropertyList();
            dates = new DatePropertyList();
            socialProfiles = new IMPropertyList();
            relatedNames = new NormalPropertyList();

            // Both constructors pass through here, so the handlers are attached before the record
            // constructor adds any item.
            this.AttachEvents();
		}

		/// <summary>
		/// Builds an entry from a stored record: keeps the record as the base record, then wraps
		/// each element of every non-null array in a new list item. A null array leaves its list
		/// empty, just as an empty array does.
		/// </summary>
		public ContactEntry( ContactStore iTunesApp , NEB Dictionary )
			: this( iTunesApp )
		{
			// Stored through the inherited setter; from now on the arrays on this record are
			// overwritten from the lists whenever BT is read.
			BT = Dictionary;

			//Groups
			if( Dictionary.Groups != null )
				foreach( NEB.FEB Record in Dictionary.Groups )
				{
                    // I() creates the item and adds it to the list in one step, so no separate Add
                    // follows; the item's own record is then replaced by the stored sub-record.
                    // Because the add goes through GroupPropertyList.Add, the item also gets this
                    // entry as TheContact.
                    GroupProperty Item = groups.I( );
					Item.BT = Record;
				}

			//Emails
			if( Dictionary.Emails != null )
				foreach( NEB.IEB Record in Dictionary.Emails )
				{
					NormalProperty Item = this.emails.I( );
					Item.BT = Record;
				}

			//PhoneNumbers
			if( Dictionary.PhoneNumbers != null )
				foreach( NEB.IEB Record in Dictionary.PhoneNumbers )
				{
					NormalProperty Item = phoneNumbers.I( );
					Item.BT = Record;
				}

			//IMAddresses
			if( Dictionary.IMAddresses != null )
				foreach( NEB.JEB Record in Dictionary.IMAddresses )
				{
					IMAddressProperty Item = imAddresses.I( );
					Item.BT = Record;
				}

			//Sips
			if( Dictionary.Sips != null )
				foreach( NEB.IEB Record in Dictionary.Sips )
				{
					NormalProperty Item = sips.I( );
					Item.BT = Record;
				}

			//Addresses
			if( Dictionary.Addresses != null )
				foreach( NEB.KEB Record in Dictionary.Addresses )
				{
                    AddressProperty Item = addresses.I( );
					Item.BT = Record;
				}

			//Organizations
			if( Dictionary.Organizations != null )
				foreach( NEB.LEB Record in Dictionary.Organizations )
				{
					OrganizationProperty Item = organizations.I( );
					Item.BT = Record;
				}

			//Websites
			if( Dictionary.Websites != null )
				foreach( NEB.IEB Record in Dictionary.Websites )
				{
                    NormalProperty Item = websites.I( );
					Item.BT = Record;
				}

			//NickNames
			if( Dictionary.NickNames != null )
				foreach( NEB.GEB Record in Dictionary.NickNames )
				{
                    StringProperty Item = nickNames.I( );
					Item.BT = Record;
				}

			//Notes
			if( Dictionary.Notes != null )
				foreach( NEB.GEB Record in Dictionary.Notes )
				{
                    StringProperty Item = notes.I();
					Item.BT = Record;
				}

			//Dates
			if( Dictionary.Dates != null )
				foreach( NEB.MEB Record in Dictionary.Dates )
				{
                    DateProperty Item = dates.I();
					Item.BT = Record;
				}

            //RelatedNames
			if( Dictionary.RelatedNames != null )
				foreach( NEB.IEB Record in Dictionary.RelatedNames )
				{
                    NormalProperty Item = relatedNames.I();
					Item.BT = Record;
				}

			//SocialProfiles
			if( Dictionary.SocialProfiles != null )
				foreach( NEB.JEB Record in Dictionary.SocialProfiles )
				{
                    // Social profiles use the same item type as IM addresses, so each carries a
                    // name, a value, a primary flag and a service provider.
                    IMAddressProperty Item = socialProfiles.I();
					Item.BT = Record;   
				}
		}
        /// <summary>
        /// Subscribes OnItemChanged to the OHB event of all thirteen lists; the casts to FTB reach
        /// that event through the FTB interface. No code in this class removes these subscriptions.
        /// </summary>
        void AttachEvents()
        {

            ((FTB)groups).OHB += new MWH(this.OnItemChanged);
            ((FTB)emails).OHB += new MWH(this.OnItemChanged);
            ((FTB)phoneNumbers).OHB += new MWH(this.OnItemChanged);
            ((FTB)imAddresses).OHB += new MWH(this.OnItemChanged);
            ((FTB)sips).OHB += new MWH(this.OnItemChanged);

            ((FTB)addresses).OHB += new MWH(this.OnItemChanged);
            ((FTB)organizations).OHB += new MWH(this.OnItemChanged);
            ((FTB)websites).OHB += new MWH(this.OnItemChanged);
            ((FTB)nickNames).OHB += new MWH(this.OnItemChanged);
            ((FTB)notes).OHB += new MWH(this.OnItemChanged);
            ((FTB)dates).OHB += new MWH(this.OnItemChanged);
            ((FTB)relatedNames).OHB += new MWH(this.OnItemChanged);
            ((FTB)socialProfiles).OHB += new MWH(this.OnItemChanged);
            
        }
        /// <summary>
        /// Delete, RecordDeleted and Update fall through to one branch, which calls BAB only while
        /// FAB equals IWH.Save. Every other change kind is ignored, and so is any change made while
        /// FAB holds another value.
        /// </summary>
        void OnItemChanged(object sender, NWH e)
        {
            switch (e.I)
            {
                case JWH.Delete:

                case JWH.RecordDeleted:
                   
                case JWH.Update:
                    if (FAB == IWH.Save)
                    {
                        BAB();
                    }
                break;

    
            }
        }
		/// <summary>
		/// 得到信息
		/// </summary>
		public override NEB BT
		{
			// Each read overwrites all thirteen arrays on the base record with what GetRecords
			// returns for the matching list, so the returned record reflects the lists at that
			// moment. Every scalar property below goes through this getter as well, so even
			// reading a name reassigns the thirteen arrays.
			get
			{
				NEB Dictionary = base.BT;

				Dictionary.Groups = groups.GetRecords<NEB.FEB>( );
				Dictionary.Emails = this.emails.GetRecords<NEB.IEB>( );
				Dictionary.PhoneNumbers = phoneNumbers.GetRecords<NEB.IEB>( );
				Dictionary.IMAddresses = imAddresses.GetRecords<NEB.JEB>( );
				Dictionary.Sips = sips.GetRecords<NEB.IEB>( );
				Dictionary.Addresses = addresses.GetRecords<NEB.KEB>( );
				Dictionary.Organizations = organizations.GetRecords<NEB.LEB>( );
				Dictionary.Websites = websites.GetRecords<NEB.IEB>( );
				Dictionary.NickNames = nickNames.GetRecords<NEB.GEB>( );
				Dictionary.Notes = notes.GetRecords<NEB.GEB>( );
				Dictionary.Dates = dates.GetRecords<NEB.MEB>( );
				Dictionary.RelatedNames = relatedNames.GetRecords<NEB.IEB>( );
				Dictionary.SocialProfiles = socialProfiles.GetRecords<NEB.JEB>( );
				return Dictionary;
			}
		}

        /// <summary>
        /// Calls base AU, then AcceptChanges on each of the thirteen lists. ContactEntryList.XQ
        /// calls this right after building an entry from a stored record.
        /// </summary>
        public override void AU()
        {
            base.AU();
            groups.AcceptChanges();
            emails.AcceptChanges();
            phoneNumbers.AcceptChanges();
            imAddresses.AcceptChanges();
            sips.AcceptChanges();
            addresses.AcceptChanges();
            organizations.AcceptChanges();
            websites.AcceptChanges();
            nickNames.AcceptChanges();
            notes.AcceptChanges();
            dates.AcceptChanges();
            relatedNames.AcceptChanges();
            socialProfiles.AcceptChanges();
        }

		/// <summary>
		/// 给予名
		/// </summary>
		public string OG
		{
			// Like the other scalar properties, this has no backing field in this class; it reads
			// and writes the field on the record returned by BT.
			get
			{
                return BT.GivenName;
			}
			set
			{
				BT.GivenName = value;
			}
		}

		/// <summary>
		/// 中间名
		/// </summary>
		public string QG
		{
			get
			{
                return BT.MiddleName;
			}
			set
			{
				BT.MiddleName = value;
			}
		}

		/// <summary>
		/// 族名
		/// </summary>
		public string RG
		{
			get
			{
                return BT.FamilyName;
			}
			set
			{
				BT.FamilyName = value;
			}
		}
        public string BU
        {
            get
            {
                return BT.MaidenName;
            }
            set
            {
                BT.MaidenName = value;
            }
        }
		/// <summary>
		/// 正式名
		/// </summary>
		public string TG
		{
			get
			{
                return BT.FormalName;
			}
			set
			{
				BT.FormalName = value;
			}
		}

        public byte[] VG
        {
            get
            {
                return BT.PictureData;
            }
            set
            {
                BT.PictureData = value;
            }
        }
        public string UG
        {
            get
            {
                return BT.Picture;
            }
            set
            {
                BT.Picture = value;
            }
        }
        public string WG
        {
            get
            {
                return BT.RingTone;
            }
            set
            {
                BT.RingTone = value;
            }
        }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime XG
		{
			get
			{
                // The stored form is converted with Util.Z on read and produced with Util.I on
                // write. A read therefore returns Util.Z of the stored value, not the DateTime
                // instance that was assigned.
                return  Util.Z( BT.CreateTime );
			}
			set
			{
                BT.CreateTime = Util.I(value);
			}
		}

		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime SB
		{
			get
			{
				return Util.Z(BT.ModifiedTime);
			}
			set
			{
                BT.ModifiedTime = Util.I(value);
			}
		}

		/// <summary>
		/// 前缀
		/// </summary>
		public string YG
		{
			get
			{
                return BT.Prefix;
			}
			set
			{
				BT.Prefix = value;
			}
		}

		/// <summary>
		/// 后缀
		/// </summary>
		public string ZG
		{
			get
			{
                return BT.Suffix;
			}
			set
			{
                BT.Suffix = value;
			}
		}

		/// <summary>
		/// 给予发音
		/// </summary>
		public string AH
		{
			get
			{
                return BT.GivenPronunciation;
			}
			set
			{
                BT.GivenPronunciation = value;
			}
		}

		/// <summary>
		/// 族名发音
		/// </summary>
		public string BH
		{
			get
			{
				return BT.FamilyPronunciation;
			}
			set
			{
                BT.FamilyPronunciation = value;
			}
		}

		/// <summary>
		/// 中间名发音
		/// </summary>
		public string CH
		{
			get
			{
                return BT.MiddlePronunciation;
			}
			set
			{
                BT.MiddlePronunciation = value;
			}
		}

		/// <summary>
		/// 是否是收藏的
		/// </summary>
		public bool DH
		{
			get
			{
                return BT.Favorited;
			}
			set
			{
                BT.Favorited = value;
			}
		}

        #region 关联
        /// <summary>
		/// 组
		/// </summary>
        public SZH EH
		{
			// Returns the list object itself through its interface. Items that callers add or
			// remove change this entry directly and show up in the arrays the next time BT is
			// read.
			get
			{
				return groups;
			}
		}

        /// <summary>
		/// 电话
		/// </summary>
		public VZH GH
		{
			get
			{
                return phoneNumbers;
			}
		}

        /// <summary>
		/// 邮件
		/// </summary>
        public VZH FH
		{
			get
			{
                return emails;
			}
		}

        /// <summary>
		/// 即时通讯
		/// </summary>
        public WZH HH
		{
			get
			{
                return imAddresses;
			}
		}

        /// <summary>
		/// 地址
		/// </summary>
        public AAI IH
		{
			get
			{
                return addresses;
			}
		}

		/// <summary>
		/// 单位
		/// </summary>
        public YZH JH
		{
			get
			{
                return organizations;
			}
		}

		/// <summary>
		/// 主页
		/// </summary>
        public VZH KH
		{
			get
			{
                return websites;
			}
		}

		/// <summary>
		/// 昵称
		/// </summary>
        public XZH LH
		{
			get
			{
                return nickNames;
			}
		}

		/// <summary>
		/// 备注
		/// </summary>
        public XZH MH
		{
			get
			{
                return notes;
			}
		}

        /// <summary>
        /// 时间
        /// </summary>
        public ZZH NH
        {
            get
            {
                return dates;
            }
        }

        /// <summary>
        /// SIP entries, exposed through the same list interface as phone numbers, emails, websites
        /// and related names.
        /// </summary>
        public VZH OH
        {
            get
            {
                return sips;
            }
        }

        /// <summary>
        /// Social profiles, exposed through the same list interface as IM addresses.
        /// </summary>
        public WZH CU
        {
            get
            {
                return socialProfiles;
            }
        }

        /// <summary>
		/// 关联人
		/// </summary>
        public VZH DU
		{
			get
			{
                return relatedNames;
			}
		}
        #endregion

        /// <summary>
        /// The contact's Id, kept on the record. ContactEntryList sets it when it creates a
        /// contact, and its OD method finds contacts by it.
        /// </summary>
        public int TB
        {
            get
            {
                return BT.Id;
            }
            set
            {
                BT.Id = value;
            }
        }

		/// <summary>
		/// 账号
		/// </summary>
		public string MG
		{
			get
			{
                return BT.AccountName;
			}
			set
			{
				BT.AccountName = value;
			}
		}

        /// <summary>
        /// 账号类型
        /// </summary>
        public string NG
        {
            get { return BT.AccountType; }
            set
            {
                BT.AccountType = value;
            }
        }

		/// <summary>
		/// 全名
		/// </summary>
		public string SG
		{
			// The setter stores only FullName. The getter passes the stored FullName, the given,
			// middle and family names, the prefix, the suffix, true and a default NAI to ETB.Z,
			// and returns that result instead of the stored field.
			get
			{
				return ETB.Z( BT.FullName,OG, QG , RG,YG,ZG, true, default(NAI));

			}
			set
			{
				BT.FullName = value;
			}
		}

        /// <summary>
        /// Explicit ISyncItem member that passes handler and state unchanged to the inherited AB.
        /// </summary>
        IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
        {
            return AB(handler, state);
        }
		#region 子项

		/// <summary>
		/// Base of every list item: wraps one sub-record of type TRecord and maps TB to the
		/// record's Id, which the TH methods of the lists overwrite.
		/// </summary>
		internal class Property<TRecord> : GTB<TRecord>, EAI, ICloneable ,IIntIdentifiable,IDeviceItem where TRecord : NEB.EEB, new()
		{
            public int TB
            {
                get
                {
                    return BT.Id;
                }
                set
                {
                    BT.Id = value;
                }
            }
            /// <summary>
            /// Replaces this item's record with the result of the source record's Clone. Only the
            /// record is taken over, so other fields of a subclass, such as
            /// GroupProperty.TheContact, keep whatever the target already had.
            /// </summary>
            public virtual void ND(Property<TRecord> source)
			{
				BT = (TRecord)source.BT.Clone( );
			}

			public virtual object Clone( )
			{
				// Activator.CreateInstance needs a public parameterless constructor on the runtime
				// type; every item class in this file has one, either declared or implicit.
				Property<TRecord> copy = (Property<TRecord>)Activator.CreateInstance( GetType( ) );
				copy.ND( this );
				return copy;
			}

		}

		/// <summary>
		/// Adds the record's Name as BE; NamedPropertyList labels items with it and searches by it.
		/// </summary>
		internal class NamedProperty<TRecord> : Property<TRecord>,FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem where TRecord : NEB.HEB, new()
		{
			public string BE
			{
				get
				{
					return BT.Name;
				}
				set
				{
					BT.Name = value;
				}
			}
		}

        /// <summary>
        /// Adds the record's Value as WH and its Primary field as XH, an int passed through
        /// unchanged.
        /// </summary>
        internal class NormalProperty<TRecord> : NamedProperty<TRecord>, IAI where TRecord : NEB.IEB, new()
		{
			public string WH
			{
				get
				{
					return BT.Value;
				}
				set
				{
					BT.Value = value;
				}
			}
            public int XH
            {
                get
                {
                    return BT.Primary;
                }
                set
                {
                    BT.Primary = value;
                }
            }
		}

		/// <summary>
		/// 多值类型
		/// </summary>
		internal class NormalProperty : NormalProperty<NEB.IEB>
		{
		}

        /// <summary>
        /// Item holding a single string, used for nicknames and notes. The second constructor sets
        /// the value, and StringPropertyList.I(name) passes its argument to it.
        /// </summary>
        internal class StringProperty: Property<NEB.GEB>,KAI
		{
            public StringProperty() { }
            public StringProperty(string Value) { BT.Value = Value; }
            public string WH
			{
				get
				{
					return BT.Value;
				}
				set
				{
					BT.Value = value;
				}
			}
		}

        /// <summary>
		/// 组
		/// </summary>
		internal class GroupProperty : Property<NEB.FEB>,HAI
        {
            /// <summary>
            /// Back-reference that BE needs. It is set by the second constructor or by
            /// GroupPropertyList.Add, and it stays null on an item made with the parameterless
            /// constructor that has not been added, so BE can only be read after one of those.
            /// </summary>
            internal ContactEntry TheContact;
            public GroupProperty() { }
            public GroupProperty( ContactEntry c ) { TheContact = c; }

			/// <summary>
			/// 组ID
			/// </summary>
			public int VH
			{
				get
				{
					return BT.GroupId;
				}
				set
				{
					BT.GroupId = value;
				}
			}

			/// <summary>
			/// 名称
			/// </summary>
            public string BE
			{
				// The group name is not stored on the membership record. Each read looks it up by
				// GroupId through the store's EH collection and yields string.Empty, not null,
				// when no group is found. There is no setter, so the name can't be changed through
				// the membership item.
				get
				{
                    BAI G = TheContact.app.EH.OD(VH);
                    if (G != null)
                        return G.BE;
                    else
                        return string.Empty;
				}
			}
        }

        /// <summary>
        /// Adds ServiceProvider on top of name, value and primary flag.
        /// </summary>
        internal class IMAddressProperty : NormalProperty<NEB.JEB>, JAI
		{
			/// <summary>
			/// 来自
			/// </summary>
			public string YH
			{
				get
				{
                    return BT.ServiceProvider;
				}
				set
				{
					BT.ServiceProvider = value;
				}
			}
		}

        /// <summary>
        /// Postal address item; the constructor that takes a name sets only the label and leaves
        /// every address field as the new record has it.
        /// </summary>
        internal class AddressProperty : NamedProperty<NEB.KEB>, LAI
		{
            public AddressProperty() { }
            public AddressProperty( string Name ) { BT.Name = Name; }
			/// <summary>
			/// 国家
			/// </summary>
			public string AI
			{
				get
				{
					return BT.Country;
				}
				set
				{
					BT.Country = value;
				}
			}

			/// <summary>
			/// 省
			/// </summary>
			public string CI
			{
				get
				{
					return BT.Province;
				}
				set
				{
					BT.Province = value;
				}
			}

			/// <summary>
			/// 市
			/// </summary>
			public string DI
			{
				get
				{
					return BT.City;
				}
				set
				{
					BT.City = value;
				}
			}

			/// <summary>
			/// 区县
			/// </summary>
			public string BI
			{
				get
				{
					return BT.SubLocality;
				}
				set
				{
					BT.SubLocality = value;
				}
			}

			/// <summary>
			/// 街道
			/// </summary>
			public string EI
			{
				get
				{
					return BT.Street;
				}
				set
				{
					BT.Street = value;
				}
			}

			/// <summary>
			/// 地址
			/// </summary>
			public string ZH
			{
				get
				{
					return BT.Address;
				}
				set
				{
					BT.Address = value;
				}
			}

			/// <summary>
			/// 邮编
			/// </summary>
			public string FI
			{
				get
				{
					return BT.PostalCode;
				}
				set
				{
					BT.PostalCode = value;
				}
			}

			/// <summary>
			/// 邮箱地址
			/// </summary>
			public string GI
			{
				get
				{
					return BT.POBox;
				}
				set
				{
					BT.POBox = value;
				}
			}
			/// <summary>
			/// 扩展数据
			/// </summary>
			public string HI
			{
				get
				{
					return BT.ExtendedData;
				}
				set
				{
					BT.ExtendedData = value;
				}
			}
			/// <summary>
			/// 国家码
			/// </summary>
			public string II
			{
				get
				{
					return BT.CountryCode;
				}
				set
				{
					BT.CountryCode = value;
				}
			}
		}

        internal class OrganizationProperty : NamedProperty<NEB.LEB>, MAI
        {
            public OrganizationProperty() { }
            /// <summary>
            /// Sets label, company and title; the other organization fields stay as the new record
            /// has them.
            /// </summary>
            public OrganizationProperty(string Name, string Company, string Title)
            {
                BT.Name = Name;
                BT.Company = Company;
                BT.Title = Title;
            }
			/// <summary>
			/// 机构名称
			/// </summary>
			public string KI
			{
				get
				{
                    return BT.Company;
				}
				set
				{
					BT.Company = value;
				}
			}

			/// <summary>
			/// 部门
			/// </summary>
			public string JI
			{
				get
				{
                    return BT.Department;
				}
				set
				{
                    BT.Department = value;
				}
			}

			/// <summary>
			/// 岗位
			/// </summary>
			public string LI
			{
				get
				{
                    return BT.Job;
				}
				set
				{
                    BT.Job = value;
				}
			}

			/// <summary>
			/// 职位
			/// </summary>
			public string MI
			{
				get
				{
                    return BT.Title;
				}
				set
				{
                    BT.Title = value;
				}
			}

			/// <summary>
			/// 商标
			/// </summary>
			public string NI
			{
				get
				{
                    return BT.Symbol;
				}
				set
				{
                    BT.Symbol = value;
				}
			}

			/// <summary>
			/// 公司发音
			/// </summary>
			public string OI
			{
				get
				{
                    return BT.CompanyPronunciation;
				}
				set
				{
                    BT.CompanyPronunciation = value;
				}
			}

			/// <summary>
			/// 办公地点
			/// </summary>
			public string PI
			{
				get
				{
                    return BT.OfficeLocation;
				}
				set
				{
                    BT.OfficeLocation = value;
				}
			}

        }

        internal class DateProperty : NamedProperty<NEB.MEB>, GAI
		{
            public DateProperty() { }
            /// <summary>
            /// Keeps the date in its Util.I form; WH converts it back with Util.Z on every read.
            /// </summary>
            public DateProperty(string Name,DateTime Date)
            {
                BT.Name = Name;
                BT.Value = Util.I(Date);
            }
            public DateTime WH {
                get
                {
                    return Util.Z( BT.Value);
                }
                set
                {
                    BT.Value = Util.I(value);
                }
            }
		}

        
		/// <summary>
		/// Base list: TItem is the concrete item class and TInterface the interface that callers
		/// see. Contact is set only by the constructor that takes an entry, which only
		/// GroupPropertyList uses, so it stays null in the other lists.
		/// </summary>
		internal class PropertyList<TItem,TInterface> : ZALRELIN.Device.DataItemList<TItem,TInterface>, RZH<TInterface> where TItem : class,TInterface,IDeviceItem,new() where TInterface:class,EAI
        {
            protected ContactEntry Contact;
            public PropertyList() : base() { }
            public PropertyList( ContactEntry c) : this() { Contact = c; }
            /// <summary>
            /// Creates the item with its parameterless constructor and stores it through the
            /// virtual Add. An override of Add, such as the one in GroupPropertyList, therefore
            /// also applies to items made here.
            /// </summary>
            public virtual TItem I()
            {
                TItem Item = new TItem();
                Add(Item);
                return Item;
            }
            #region IUrlTechListBase 成员

            /// <summary>
            /// Explicit RZH members that forward to this class's I, the inherited OD and
            /// RejectChanges.
            /// </summary>
            TInterface RZH<TInterface>.I()
            {
                return (TInterface)(object)I();
            }

            TInterface RZH<TInterface>.OD(int Index)
            {
                return (TInterface)(object)this.OD(Index);
            }

            void RZH<TInterface>.RejectChanges()
            {
                this.RejectChanges();
            }
            #endregion

        }

		internal class GroupPropertyList : PropertyList<GroupProperty,HAI>,SZH
		{

            public GroupPropertyList(ContactEntry c ) : base(c) { } 

            /// <summary>
            /// Each item added through Add gets this list's contact as TheContact before it is
            /// stored; the items made by I() and I(groupid) go through here too.
            /// </summary>
            public override void Add(GroupProperty item)
            {
                item.TheContact = Contact;
                base.Add(item);
            }
            /// <summary>
            /// Adds a membership for groupid without checking for an existing one, so two calls
            /// with the same id give two items. Call Contains first to keep ids unique.
            /// </summary>
            public HAI I(int groupid)
            {
                GroupProperty newItem = new GroupProperty(Contact);
                newItem.VH = groupid;
                Add(newItem);
                return newItem;
            }
            /// <summary>
            /// Linear scan by GroupId: true on the first match, false when nothing matches,
            /// including for an empty list.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (GroupProperty v in this)
                {
                    if (v.VH == groupid)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 多值集合基类
        /// </summary>
        /// <typeparam name="TItem">多值类型</typeparam>
        /// <typeparam name="TInterface">接口</typeparam>
        internal class NamedPropertyList<TItem, TInterface> : PropertyList<TItem,TInterface>, TZH<TInterface> where TItem : class, TInterface, new() where TInterface : class,FAI
		{
            /// <summary>
            /// Returns the first item whose name OHB.I matches against the argument, or null when
            /// none does. When names repeat, the item earliest in list order wins.
            /// </summary>
            public TInterface NHB(string name)
            {
                foreach (TItem c in this)
                {
                    TInterface tc = c;
                    string it = tc.BE;

                    if (OHB.I(it,name))
                        return c;
                }
                return null;
            }
            /// <summary>
            /// I() has already added the item when BE is assigned, so the list holds it even before
            /// it has its name.
            /// </summary>
            public TInterface I(string name)
			{
				TItem C = I();

				TInterface item = C;
				item.BE = name;

				return item;
			}

            /// <summary>
            /// An integer label is stored as its decimal text; for example, 2 becomes "2".
            /// </summary>
            public TInterface I(int name)
            {
                return I(name.ToString());
            }
            #region IUrlTechList 成员

            TInterface TZH<TInterface>.I(string name)
            {
                return this.I(name);
            }

            TInterface TZH<TInterface>.I(int name)
            {
                return this.I(name);
            }
            #endregion
        }

		internal class NormalPropertyList<TItem, TInterface> : NamedPropertyList<TItem,TInterface> 
            where TItem : class , TInterface, new() 
            where TInterface : class, IAI
		{
			/// <summary>
			/// Adds a named item and then sets its value. For example, I(1, "x") goes through
			/// I("1", "x") and yields an item with BE "1" and WH "x".
			/// </summary>
			public TInterface I(string name, string value)
			{
                TInterface Item = I(name);

                TInterface T = Item;
                T.WH = value;

				return Item;
			}
            public TInterface I(int name, string value)
            {
                return I(name.ToString(), value);
            }
		}


		/// <summary>
		/// 多值信息
		/// </summary>
		internal class NormalPropertyList : NormalPropertyList<NormalProperty, IAI>,VZH
		{
            #region IUrlTechListV 成员

            /// <summary>
            /// Explicit UZH members forwarding to the two inherited overloads.
            /// </summary>
            IAI UZH<IAI>.I(string name, string value)
            {
                return this.I(name, value);
            }

            IAI UZH<IAI>.I(int name, string value)
            {
                return this.I(name, value);
            }
            #endregion
        }

		/// <summary>
		/// 即时通讯
		/// </summary>
        internal class IMPropertyList : NormalPropertyList<IMAddressProperty,JAI>,WZH
		{
            /// <summary>
            /// Moves nothing within the list: it finds the item through OD(oldIndex) and overwrites
            /// its record Id with newIndex, and does nothing when OD returns null. The address,
            /// string, organization and date lists have the same method.
            /// </summary>
            public void TH(int oldIndex, int newIndex)
            {
                IMAddressProperty tobi = OD(oldIndex);
                if (tobi != null)
                    tobi.TB = newIndex;
            }

            #region IUrlTechListV 成员

            JAI UZH<JAI>.I(string name, string value)
            {
                return this.I(name, value);
            }

            JAI UZH<JAI>.I(int name, string value)
            {
                return this.I(name, value);
            }
            #endregion
        }

		/// <summary>
		/// 地址
		/// </summary>
		internal class AddressPropertyList : NamedPropertyList<AddressProperty, LAI>, AAI
		{
            public void TH(int oldIndex, int newIndex)
            {
                AddressProperty tobi = OD(oldIndex);
                if (tobi != null)
                    tobi.TB = newIndex;
            }
        }

		/// <summary>
		/// 昵称
		/// </summary>
		internal class StringPropertyList : PropertyList<StringProperty,KAI>,XZH
        {
            /// <summary>
            /// The argument becomes the item's value, since string items have no name field.
            /// </summary>
            public KAI I(string name)
			{
                StringProperty Item = new StringProperty(name);

				Add( Item );
				return Item;
			}

            public void TH(int oldIndex, int newIndex)
            {
                StringProperty tobi = OD(oldIndex);
                if (tobi != null)
                    tobi.TB = newIndex;
            }
        }

		/// <summary>
		/// 单位
		/// </summary>
		internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, MAI>, YZH
		{
            /// <summary>
            /// Builds the item with label, company and title, then adds it, so it is complete when
            /// it enters the list; the I(name) overloads add first and set the name afterwards.
            /// </summary>
            public MAI I(string Name, string Company, string Title)
			{
                OrganizationProperty Item = new OrganizationProperty(Name,Company,Title);

				Add( Item );
				return Item;
			}

			public MAI I(int Name, string Company, string Title)
			{
				return I(Name.ToString(), Company, Title);
			}
            public void TH(int oldIndex, int newIndex)
            {
                OrganizationProperty tobi = OD(oldIndex);
                if (tobi != null)
                    tobi.TB = newIndex;
            }
        }

        #region 事件集合

        internal class DatePropertyList : NamedPropertyList<DateProperty, GAI>, ZZH 
        {
            /// <summary>
            /// Builds the item with its label and date before adding it. base.Add is the same Add
            /// the other lists use, since this class does not override it.
            /// </summary>
            public GAI I(string Name, DateTime Date)
            {
               DateProperty Item = new DateProperty(Name, Date);

                base.Add(Item);
                return Item;
            }
            public GAI I(int Name, DateTime Date)
            {
                return I(Name.ToString(), Date);
            }
            public void TH(int oldIndex, int newIndex)
            {
                DateProperty tobi = OD(oldIndex);
                if (tobi != null)
                    tobi.TB = newIndex;
            }
        }

        #endregion

        #endregion
    }
}
