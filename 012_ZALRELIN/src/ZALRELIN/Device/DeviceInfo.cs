/*
 * Holds descriptive facts about one mobile device. Most facts are string entries in a
 * DeviceInfoDictionary keyed by property name, and the object can mirror an optional
 * IDeviceBaseInfo. On construction, and on each Changed event from that base info, non-empty
 * values are copied in and a leading brand or manufacturer is stripped from Model. Writes to
 * Manufacturer, Brand, Model and the custom name are pushed back into baseInfo. The custom name is
 * also stored in BaseConfig's device-name store under Id and IMEI. InitDict is a subclass hook
 * that runs before any base info is loaded.
 */
using System;
using ZALRELIN;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device
{
	public class DeviceInfo : IDeviceInfo, IMobileReadSync
	{
		protected IDeviceBaseInfo baseInfo;
		/// <summary>
		/// Backing store for most string properties. OSPlatform, OSVersionCode, ScreenSize, Locale
		/// and HasRoot are read from fields instead.
		/// </summary>
		protected DeviceInfoDictionary dict = new DeviceInfoDictionary();

		/// <summary>
		/// Id reads this field only when baseInfo is null.
		/// </summary>
		private string id;
		private MobilePlatformID osplatform;
		private String osversion = string.Empty;
		private System.Version osVersionCode = new System.Version();
		private System.Drawing.Size screenSize;

		private SyncState syncState;
		private int syncVersion;
		/// <summary>
		/// Last fallback for CustomNameInternal when the config store has no name under IMEI or Id.
		/// </summary>
		private string customName;

		private string locale;

		public DeviceInfo(IDeviceBaseInfo baseInfo)
		{
			this.baseInfo = baseInfo;
			// InitDict runs before LoadBaseInfo, so any value LoadBaseInfo copies in overwrites an
			// entry InitDict put under the same key.
			InitDict();
			if (baseInfo != null)
			{
				this.id = baseInfo.Id;

				// Removing the handler before adding it keeps it attached exactly once.
				baseInfo.Changed -= new EventHandler(this.OnBaseInfoChanged);
				baseInfo.Changed += new System.EventHandler(this.OnBaseInfoChanged);
				this.LoadBaseInfo(baseInfo);
			}
		}

		/// <summary>
		/// Unlike LoadBaseInfo, this copies only Model, the friendly name and an empty Alias. It
		/// does not copy Manufacturer, Brand, OSPlatform or the serial number.
		/// </summary>
		void OnBaseInfoChanged(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(baseInfo.Model))
			{
				this.Model = baseInfo.Model;
			}
			if (!string.IsNullOrEmpty(baseInfo.FriendlyName))
			{
				this.customName = baseInfo.FriendlyName;
			}
			if (string.IsNullOrEmpty(this.Alias))
			{
				this.Alias = baseInfo.Alias;
			}

			// Model (Brand/Manufacturer/Model) 

			string model = this.Model;
			if (!string.IsNullOrEmpty(model))
			{
				string brand = this.Brand;
				if (!string.IsNullOrEmpty(brand))
				{
					// The comparison ignores case. With Brand "Foo" and Model "foo X1", Model
					// becomes "X1". The manufacturer check then runs on that result, so both
					// prefixes can be removed when the brand comes first.
					if (model.StartsWith(brand, StringComparison.CurrentCultureIgnoreCase))
					{
						model = model.Substring(brand.Length).Trim();
					}
				}
				string manufacturer = this.Manufacturer;
				if (!string.IsNullOrEmpty(manufacturer))
				{
					if (model.StartsWith(manufacturer, StringComparison.CurrentCultureIgnoreCase))
					{
						model = model.Substring(manufacturer.Length).Trim();
					}
				}
				this.Model = model;
			}
		}

		protected virtual void InitDict()
		{
		}

		public virtual void LoadBaseInfo(IDeviceBaseInfo baseInfo)
		{
			if (!string.IsNullOrEmpty(baseInfo.Manufacturer)) this.Manufacturer = baseInfo.Manufacturer;
			if (!string.IsNullOrEmpty(baseInfo.Brand)) this.Brand = baseInfo.Brand;
			if (!string.IsNullOrEmpty(baseInfo.Model)) this.Model = baseInfo.Model;
			// Unkown is the enum's own spelling for an unset platform, so that value never
			// overwrites a known platform.
			if (baseInfo.OSPlatform != MobilePlatformID.Unkown) this.OSPlatform = baseInfo.OSPlatform;
			// A locally set Alias is kept, and a serial number is taken from PSN only when none is
			// stored yet.
			if (string.IsNullOrEmpty(this.Alias))
			{
				this.Alias = baseInfo.Alias;
			}
			if (string.IsNullOrEmpty(this.SerialNumber) && !string.IsNullOrEmpty(baseInfo.PSN))
			{
				this.SerialNumber = baseInfo.PSN;
			}
			if (!string.IsNullOrEmpty(baseInfo.FriendlyName))
			{
				this.customName = baseInfo.FriendlyName;
			}

			// Model (Brand/Manufacturer/Model) 

			string model = this.Model;
			if (!string.IsNullOrEmpty(model))
			{
				string brand = this.Brand;
				if (!string.IsNullOrEmpty(brand))
				{
					if (model.StartsWith(brand, StringComparison.CurrentCultureIgnoreCase))
					{
						model = model.Substring(brand.Length).Trim();
					}
				}
				string manufacturer = this.Manufacturer;
				if (!string.IsNullOrEmpty(manufacturer))
				{
					if (model.StartsWith(manufacturer, StringComparison.CurrentCultureIgnoreCase))
					{
						model = model.Substring(manufacturer.Length).Trim();
					}
				}
				// Model is assigned before OSPlatform in this method, so the AirCard stripping in
				// the Model setter sees the platform that was set earlier, not the one copied
				// here.
				this.Model = model;
			}
		}

		#region IDeviceInfo Members

		public IDeviceInfoDictionary DeviceInfoDict
		{
			get { return dict; }
		}

		public virtual string SerialNumber
		{
			get { return GetDictString("SerialNumber", string.Empty); }
			set { dict["SerialNumber"] = value; }
		}

		public string Id
		{
			get
			{
				// The live baseInfo.Id takes precedence over the copy made at construction.
				if (baseInfo != null)
					return baseInfo.Id;
				return id;
			}
		}
		public virtual string DisplayName
		{
			// The order is: a stored custom name, then baseInfo.DisplayName, then a name built
			// from the dictionary. The build runs only when baseInfo is null.
			get
			{
				string deviceName = this.CustomName;
				if (!string.IsNullOrEmpty(deviceName))
					return deviceName;

				if (baseInfo != null) return baseInfo.DisplayName;

				string model = this.Model;
				string brand = this.Brand;
				string manufacturer = this.Manufacturer;
				string alias = this.Alias;

				// Remove brand and/or mfg
				if (!string.IsNullOrEmpty(model))
				{
					// This stripping is case-sensitive and removes at most one prefix, the brand
					// being tried first. Example: Manufacturer "Foo", Model "Foo X1", Alias
					// "Phone" gives "X1".
					if (!string.IsNullOrEmpty(brand) && model.StartsWith(brand))
					{
						model = model.Substring(brand.Length).Trim();
					}
					else if (!string.IsNullOrEmpty(manufacturer) && model.StartsWith(manufacturer))
					{
						model = model.Substring(manufacturer.Length).Trim();
					}
				}
				// Build up name
				if (!string.IsNullOrEmpty(model))
				{
					// Continuing the example, "X1" does not start with "Foo", so the name becomes
					// "Foo X1". The alias step then makes it "Foo X1(Phone)".
					if (!string.IsNullOrEmpty(manufacturer) && !model.StartsWith(manufacturer, StringComparison.CurrentCultureIgnoreCase))
					{
						deviceName = manufacturer + " " + model;
					}
					else if (!string.IsNullOrEmpty(brand) && !model.StartsWith(brand, StringComparison.CurrentCultureIgnoreCase))
					{
						deviceName = brand + " " + model;
					}
					else
					{
						deviceName = model;
					}
				}
				// With an empty model, the result is only "(alias)", or the empty custom-name
				// value when there is no alias.
				if (!string.IsNullOrEmpty(alias))
				{
					if (model == null || !model.StartsWith(alias))
					{
						deviceName += "(" + alias + ")";
					}
				}
				return deviceName;
			}
		}

		/// <summary>
		/// Lookup order is the name stored for IMEI, then the one stored for Id, then the friendly
		/// name taken from baseInfo or set here.
		/// </summary>
		internal string CustomNameInternal
		{
			get
			{
				string name = string.Empty;
				if (!string.IsNullOrEmpty(this.IMEI))
				{
					name = BaseConfig.Instance.DeviceNames.GetDeviceName(this.IMEI);
				}
				if (!string.IsNullOrEmpty(Id) && string.IsNullOrEmpty(name))
				{
					name = BaseConfig.Instance.DeviceNames.GetDeviceName(Id);
				}
				if (string.IsNullOrEmpty(name))
				{
					name = this.customName;
				}
				return name;
			}
			set
			{
				// The value is compared against the virtual CustomName, so a subclass override
				// affects whether anything is written. An equal value writes nothing and raises no
				// Changed event.
				if (value != this.CustomName)
				{
					if (!string.IsNullOrEmpty(Id))
					{
						BaseConfig.Instance.DeviceNames.SetDeviceName(this.Id, value);
					}
					// The IMEI write is skipped when IMEI equals Id, so the same key is not
					// written twice.
					if (Id != IMEI && !string.IsNullOrEmpty(IMEI))
					{
						BaseConfig.Instance.DeviceNames.SetDeviceName(this.IMEI, value);
					}
					if (baseInfo != null)
					{
						baseInfo.FriendlyName = value;
					}
					this.customName = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}
		public virtual string CustomName
		{
			// Virtual wrapper around CustomNameInternal. FriendlyName and DisplayName go through
			// this property.
			get
			{
				return CustomNameInternal;
			}
			set
			{
				CustomNameInternal = value;
			}
		}

		public string Manufacturer
		{
			get { return GetDictString("Manufacturer", string.Empty); }
			set
			{
				// Each of these setters writes the dictionary first and then mirrors the value
				// into baseInfo when one is attached.
				this.dict["Manufacturer"] = value;
				if (baseInfo != null)
				{
					baseInfo.Manufacturer = value;
				}
			}
		}
		public string Brand
		{
			get { return GetDictString("Brand", string.Empty); }
			set
			{
				this.dict["Brand"] = value;
				if (baseInfo != null)
				{
					baseInfo.Brand = value;
				}
			}
		}
		public string Model
		{
			get { return GetDictString("Model", string.Empty); }
			set
			{
				String model = value;
				// Stripping here happens only on the AirCard platform, and it is case-sensitive.
				if (osplatform == MobilePlatformID.AirCard)
				{
					string brand = this.Brand;
					string manufacturer = this.Manufacturer;
					if (!string.IsNullOrEmpty(model))
					{
						// An empty Brand makes StartsWith return true, so the manufacturer branch
						// is not reached and the model is only trimmed.
						if (model.StartsWith(brand))
						{
							model = model.Substring(brand.Length).Trim();
						}
						else if (model.StartsWith(manufacturer))
						{
							model = model.Substring(manufacturer.Length).Trim();
						}
					}
				}
				this.dict["Model"] = model;
				if (baseInfo != null)
				{
					baseInfo.Model = model;
				}
			}
		}
		public string Alias
		{
			get { return GetDictString("Alias", string.Empty); }
			set { this.dict["Alias"] = value; }
		}
		public string Carrier
		{
			get { return GetDictString("Carrier", string.Empty); }
			set { this.dict["Carrier"] = value; }
		}
		public string PhoneNumber
		{
			get { return GetDictString("PhoneNumber", string.Empty); }
			set { this.dict["PhoneNumber"] = value; }
		}
		public string IMEI
		{
			get { return GetDictString("IMEI", string.Empty); }
			set { this.dict["IMEI"] = value; }
		}
		public string IMSI
		{
			get { return GetDictString("IMSI", string.Empty); }
			set { this.dict["IMSI"] = value; }
		}
		public string WiFiAddress
		{
			get { return GetDictString("WiFiAddress", string.Empty); }
			set { this.dict["WiFiAddress"] = value; }
		}
		public MobilePlatformID OSPlatform
		{
			get { return osplatform; }
			set { osplatform = value; }
		}
		public string OSVersion
		{
			get { return osversion; }
			set
			{
				// The getter reads the field. The dictionary copy exists so the value also shows
				// in DeviceInfoDict.
				osversion = value;
				this.dict["OSVersion"] = value;
			}
		}
		public System.Version OSVersionCode
		{
			get { return osVersionCode; }
			protected set { osVersionCode = value; }
		}
		public string FirmwareVersion
		{
			get { return GetDictString("FirmwareVersion", string.Empty); }
			set { this.dict["FirmwareVersion"] = value; }
		}
		public System.Drawing.Size ScreenSize
		{
			get { return screenSize; }
			set
			{
				screenSize = value;
				// Stored in the dictionary as width x height with invariant formatting, for
				// example "1080x1920". The getter returns the field.
				dict["ScreenSize"] = string.Format(System.Globalization.NumberFormatInfo.InvariantInfo,
					"{0}x{1}", value.Width, value.Height);
			}
		}
		public string Bootloader
		{
			// The dictionary key is "BootLoader" (and "BaseBand" below), with different casing
			// from the property names. A direct dictionary lookup must use these exact keys.
			get { return GetDictString("BootLoader", string.Empty); }
			set { this.dict["BootLoader"] = value; }
		}
		public string Baseband
		{
			get { return GetDictString("BaseBand", string.Empty); }
			set { this.dict["BaseBand"] = value; }
		}
		public string BatteryLevel
		{
			get { return GetDictString("BatteryLevel", string.Empty); }
			set { this.dict["BatteryLevel"] = value; }
		}
		public BatteryStatus BatteryStatus
		{
			// Returns 0 cast to BatteryStatus when no value is stored.
			get { return (BatteryStatus)GetDictInt("BatteryStatus", 0); }
			set { this.dict["BatteryStatus"] = value; }
		}
		public event BatteryNotifyEventHandler BatteryNotification;
		public string Locale
		{
			get { return locale; }
			set { locale = value; }
		}
		public string Language
		{
			get { return GetDictString("Language", string.Empty); }
			set { this.dict["Language"] = value; }
		}
		public string TimeZone
		{
			get { return GetDictString("TimeZone", string.Empty); }
			set { this.dict["TimeZone"] = value; }
		}
		public bool HasRoot
		{ get; set; }
		public string Country
		{
			get { return GetDictString("Country", string.Empty); }
			set { this.dict["Country"] = value; }
		}
		#endregion

		#region IDeviceBaseInfo Members

		/// <summary>The name the user gave the device (CustomName).</summary>
		public string FriendlyName
		{
			get { return CustomName; }
			set { CustomName = value; }
		}

		public string PSN
		{
			// Without baseInfo, the stored SerialNumber stands in for PSN.
			get { return baseInfo != null ? baseInfo.PSN : SerialNumber; }
		}

		public string LargeIcon
		{
			get { return baseInfo != null ? baseInfo.LargeIcon : string.Empty; }
			set { if (baseInfo != null) baseInfo.LargeIcon = value; }
		}

		public string SmallIcon
		{
			get { return baseInfo != null ? baseInfo.SmallIcon : string.Empty; }
		}

		public bool IsUnknown
		{
			get { return baseInfo != null && baseInfo.IsUnknown; }
		}

		/// <summary>No device node here; a device seen on USB overrides it.</summary>
		public virtual IDeviceNodeInfo DeviceNode
		{
			get { return null; }
		}

		public virtual DeviceNodeStatus ExpectInterfaceStatus
		{
			// Base devices report Unknown. Subclasses override this.
			get { return DeviceNodeStatus.Unknown; }
		}

		public virtual DeviceDriverInstallState DriverInstallState
		{
			get; set;
		}

		#endregion

		public bool TryGetValue(string key, out Object value)
		{
			return dict.TryGetValue(key, out value);
		}

		/// <summary>
		/// Casts the stored object. A value of another type under the key throws
		/// InvalidCastException, and a stored null comes back as null.
		/// </summary>
		public string GetDictString(string key, string def)
		{
			Object value;
			if (!dict.TryGetValue(key, out value)) value = def;
			return (string)value;
		}
		public bool GetDictBool(string key, bool def)
		{
			Object value;
			// The bool and int helpers unbox the stored object, so it must be exactly that type. A
			// stored null throws NullReferenceException.
			if (!dict.TryGetValue(key, out value)) value = def;
			return (bool)value;
		}
		public int GetDictInt(string key, int def)
		{
			Object value;
			if (!dict.TryGetValue(key, out value)) value = def;
			return (int)value;
		}

		#region IMobileReadSync Members

		public SyncState SyncState
		{
			get { return this.syncState; }
			set { this.syncState = value; }
		}

		public int SyncVersion
		{
			get { return this.syncVersion; }
			set { this.syncVersion = value; }
		}

		public MobileSyncSupports SyncSupports
		{
			// Always ReadOnly here.
			get { return MobileSyncSupports.ReadOnly; }
		}
		public event SyncCompletedHandler Loaded;

		public virtual IAsyncTask Load(SyncCompletedHandler callback, Object userState)
		{
			// This base version starts nothing and returns null, and Loaded is not raised. Callers
			// must handle a null task.
			return null;
		}
		protected virtual void OnLoaded(SyncCompletedEventArgs e)
		{
			if (Loaded != null) Loaded(this, e);
		}
		#endregion
		public event EventHandler Changed;
		protected virtual void OnChanged(EventArgs e)
		{
			if (Changed != null) Changed(this, e);
		}
		protected virtual void OnBatteryNotification(BatteryNotifyEventArgs e)
		{
			if (BatteryNotification != null) BatteryNotification(this, e);
		}
	}
}
