/*
 * Holds the description of one device. Most text values live in an MTB dictionary under TWB.I keys
 * and are read back through PHB with an empty default, while KU, OSVersion, ScreenSize, IU, OHB,
 * HasRoot and the sync values sit in fields. An optional SUD source seeds the values through GU in
 * the constructor and is re-read in OnSourceChanged whenever it raises MU. The Manufacturer,
 * Brand, Model and StoredName setters write back to that source. The events use lock-free
 * subscription and are raised through LAB, MAB and NAB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Globalization;

namespace A
{
	public class LTB : OWH, ISyncVersioned
	{
		#region Member Variables

		/// <summary>
		/// Backing store behind HU; a key that was never set reads as the default passed to PHB,
		/// QHB or RHB.
		/// </summary>
		protected MTB dl = new MTB();

		/// <summary>
		/// May be null. TB then falls back to identifier, DisplayName composes its own text, and
		/// the setters skip the write-back.
		/// </summary>
		protected SUD I;

		private TUD deviceType;

		private Size screenSize;

		private string osVersion = string.Empty;

		private Version version = new Version();

		private ZGK syncState;

		private int syncVersion;

		private SWH notified;

		private ZALRELIN.Device.SyncCompletedHandler syncCompleted;

		private EventHandler changed;

		private string customName;

		private string ohbText;

		#endregion // Member Variables

		#region Constructor/Destructor

		/// <summary>
		/// KJ runs before any source value is copied, so an override sees none of them yet. Because
		/// it is a virtual call from a constructor, it also runs before any derived constructor
		/// body.
		/// </summary>
		public LTB(SUD I)
		{
			this.I = I;
			KJ();
			if (I != null)
			{
				identifier = I.TB;
				// Removing the handler first keeps it attached at most once.
				I.MU -= OnSourceChanged;
				I.MU += OnSourceChanged;
				GU(I);
			}
		}

		/// <summary>
		/// Takes only non-empty source values and keeps an AY already set. It then strips a leading
		/// Brand and then a leading Manufacturer from Model, ignoring case: Model "Acme X5" with
		/// Brand "acme" becomes "X5".
		/// </summary>
		private void OnSourceChanged(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(this.I.DY))
			{
				Model = this.I.DY;
			}
			if (!string.IsNullOrEmpty(this.I.ZX))
			{
				customName = this.I.ZX;
			}
			if (string.IsNullOrEmpty(AY))
			{
				AY = this.I.AY;
			}
			string text = Model;
			string text2;
			if (!string.IsNullOrEmpty(text))
			{
				text2 = Brand;
				if (!string.IsNullOrEmpty(text2) && text.StartsWith(text2, StringComparison.CurrentCultureIgnoreCase))
				{
					text = text.Substring(text2.Length).Trim();
				}
				text2 = Manufacturer;
				if (!string.IsNullOrEmpty(text2) && text.StartsWith(text2, StringComparison.CurrentCultureIgnoreCase))
				{
					text = text.Substring(text2.Length).Trim();
				}
				Model = text;
			}
		}

		#endregion // Constructor/Destructor

		#region Methods

		protected virtual void KJ()
		{
		}

		/// <summary>
		/// Brand and Manufacturer are assigned before Model so that both the Model setter and the
		/// prefix strip below see the new values. Empty source values never overwrite, and KU is
		/// copied only when non-zero.
		/// </summary>
		public virtual void GU(SUD I)
		{
			if (!string.IsNullOrEmpty(I.CY))
			{
				Manufacturer = I.CY;
			}
			if (!string.IsNullOrEmpty(I.BY))
			{
				Brand = I.BY;
			}
			if (!string.IsNullOrEmpty(I.DY))
			{
				Model = I.DY;
			}
			if (I.KU != 0)
			{
				KU = I.KU;
			}
			if (string.IsNullOrEmpty(AY))
			{
				AY = I.AY;
			}
			// SerialNumber is taken from the source only when none is held yet.
			if (string.IsNullOrEmpty(SerialNumber) && !string.IsNullOrEmpty(I.XX))
			{
				SerialNumber = I.XX;
			}
			if (!string.IsNullOrEmpty(I.ZX))
			{
				customName = I.ZX;
			}
			string text = Model;
			string text2;
			if (!string.IsNullOrEmpty(text))
			{
				text2 = Brand;
				if (!string.IsNullOrEmpty(text2) && text.StartsWith(text2, StringComparison.CurrentCultureIgnoreCase))
				{
					text = text.Substring(text2.Length).Trim();
				}
				text2 = Manufacturer;
				if (!string.IsNullOrEmpty(text2) && text.StartsWith(text2, StringComparison.CurrentCultureIgnoreCase))
				{
					text = text.Substring(text2.Length).Trim();
				}
				Model = text;
			}
		}

		/// <summary>
		/// The base version starts no task and returns null, so callers must allow for null.
		/// </summary>
		public virtual IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler I, object Z)
		{
			return null;
		}

		protected virtual void LAB(ZALRELIN.Device.SyncCompletedEventArgs I)
		{
			syncCompleted?.Invoke(this, I);
		}

		protected virtual void MAB(EventArgs I)
		{
			changed?.Invoke(this, I);
		}

		protected virtual void NAB(TWH I)
		{
			notified?.Invoke(this, I);
		}

		#endregion // Methods

		#region Properties

		public RWH HU => dl;

		public virtual string SerialNumber
		{
			get
			{
				return PHB(TWB.I(21838), string.Empty);
			}
			set
			{
				dl[TWB.I(21838)] = value;
			}
		}

		public string TB
		{
			get
			{
				if (I != null)
				{
					return I.TB;
				}
				return identifier;
			}
		}

		/// <summary>
		/// Precedence is CustomName, then the source's XC, then text composed from Model, Brand,
		/// Manufacturer and AY.
		/// </summary>
		public virtual string DisplayName
		{
			get
			{
				string result = CustomName;
				if (!string.IsNullOrEmpty(result))
				{
					return result;
				}
				if (I != null)
				{
					return I.XC;
				}
				string text = Model;
				string text2 = Brand;
				string text3 = Manufacturer;
				string text4 = AY;
				// This strip is case-sensitive and removes at most one prefix: Model "Acme X5"
				// with Brand "Acme" leaves "X5".
				if (!string.IsNullOrEmpty(text))
				{
					if (!string.IsNullOrEmpty(text2) && text.StartsWith(text2))
					{
						text = text.Substring(text2.Length).Trim();
					}
					else if (!string.IsNullOrEmpty(text3) && text.StartsWith(text3))
					{
						text = text.Substring(text3.Length).Trim();
					}
				}
				if (!string.IsNullOrEmpty(text))
				{
					// With Manufacturer "Acme Corp", "X5" does not start with it, so result
					// becomes HYB.I("Acme Corp", TWB.I(21863), "X5"). When no model text is left,
					// result keeps CustomName's empty value.
					if (!string.IsNullOrEmpty(text3) && !text.StartsWith(text3, StringComparison.CurrentCultureIgnoreCase))
					{
						result = HYB.I(text3, TWB.I(21863), text);
					}
					else if (!string.IsNullOrEmpty(text2) && !text.StartsWith(text2, StringComparison.CurrentCultureIgnoreCase))
					{
						result = HYB.I(text2, TWB.I(21863), text);
					}
					else
					{
						result = text;
					}
				}
				// AY is added through IYB.I unless the model text already starts with it,
				// including when there is no model text.
				if (!string.IsNullOrEmpty(text4) && (text == null || !text.StartsWith(text4)))
				{
					result = IYB.I(result, TWB.I(21866), text4, TWB.I(21869));
				}
				return result;
			}
		}

		/// <summary>
		/// The getter prefers a name stored through GMK.Z.Z under IMEI, then one stored under TB,
		/// and finally falls back to the customName field.
		/// </summary>
		internal string StoredName
		{
			get
			{
				string text = string.Empty;
				if (!string.IsNullOrEmpty(IMEI))
				{
					text = GMK.Z.Z.I(IMEI);
				}
				if (!string.IsNullOrEmpty(TB) && string.IsNullOrEmpty(text))
				{
					text = GMK.Z.Z.I(TB);
				}
				if (string.IsNullOrEmpty(text))
				{
					text = customName;
				}
				return text;
			}
			set
			{
				// Nothing is written or raised unless GYB.I(value, CustomName) holds. That
				// comparison reads the virtual CustomName.
				if (GYB.I(value, CustomName))
				{
					if (!string.IsNullOrEmpty(TB))
					{
						GMK.Z.Z.I(TB, value);
					}
					// The name is also stored under IMEI when GYB.I(TB, IMEI) holds, so the IMEI
					// lookup in the getter finds the same name.
					if (GYB.I(TB, IMEI) && !string.IsNullOrEmpty(IMEI))
					{
						GMK.Z.Z.I(IMEI, value);
					}
					if (I != null)
					{
						I.ZX = value;
					}
					customName = value;
					// MU subscribers are told only after the store, the source and the field are
					// all updated.
					MAB(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Virtual pass-through to StoredName; both DisplayName and the StoredName setter read it.
		/// </summary>
		public virtual string CustomName
		{
			get
			{
				return StoredName;
			}
			set
			{
				StoredName = value;
			}
		}

		public string Manufacturer
		{
			get
			{
				return PHB(TWB.I(21872), string.Empty);
			}
			set
			{
				dl[TWB.I(21872)] = value;
				if (I != null)
				{
					I.CY = value;
				}
			}
		}

		public string Brand
		{
			get
			{
				return PHB(TWB.I(21897), string.Empty);
			}
			set
			{
				dl[TWB.I(21897)] = value;
				if (I != null)
				{
					I.BY = value;
				}
			}
		}

		public string Model
		{
			get
			{
				return PHB(TWB.I(21908), string.Empty);
			}
			// The prefix strip here runs only when KU is TUD.I and is case-sensitive. The stored
			// value is also pushed to the source's DY.
			set
			{
				string text = value;
				if (deviceType == TUD.I)
				{
					string text2 = Brand;
					string text3 = Manufacturer;
					if (!string.IsNullOrEmpty(text))
					{
						if (text.StartsWith(text2))
						{
							text = text.Substring(text2.Length).Trim();
						}
						else if (text.StartsWith(text3))
						{
							text = text.Substring(text3.Length).Trim();
						}
					}
				}
				dl[TWB.I(21908)] = text;
				if (I != null)
				{
					I.DY = text;
				}
			}
		}

		public string AY
		{
			get
			{
				return PHB(TWB.I(21919), string.Empty);
			}
			set
			{
				dl[TWB.I(21919)] = value;
			}
		}

		public string Carrier
		{
			get
			{
				return PHB(TWB.I(21930), string.Empty);
			}
			set
			{
				dl[TWB.I(21930)] = value;
			}
		}

		public string PhoneNumber
		{
			get
			{
				return PHB(TWB.I(21945), string.Empty);
			}
			set
			{
				dl[TWB.I(21945)] = value;
			}
		}

		public string IMEI
		{
			get
			{
				return PHB(TWB.I(21968), string.Empty);
			}
			set
			{
				dl[TWB.I(21968)] = value;
			}
		}

		public string IMSI
		{
			get
			{
				return PHB(TWB.I(21977), string.Empty);
			}
			set
			{
				dl[TWB.I(21977)] = value;
			}
		}

		public string WiFiAddress
		{
			get
			{
				return PHB(TWB.I(21986), string.Empty);
			}
			set
			{
				dl[TWB.I(21986)] = value;
			}
		}

		/// <summary>
		/// Kept in a field rather than in dl, so it does not appear in HU.
		/// </summary>
		public TUD KU
		{
			get
			{
				return deviceType;
			}
			set
			{
				deviceType = value;
			}
		}

		public string OSVersion
		{
			get
			{
				return osVersion;
			}
			// The getter reads the field; dl only holds a copy for HU.
			set
			{
				osVersion = value;
				dl[TWB.I(22009)] = value;
			}
		}

		public Version IU
		{
			get
			{
				return version;
			}
			protected set
			{
				version = value;
			}
		}

		public string FirmwareVersion
		{
			get
			{
				return PHB(TWB.I(22028), string.Empty);
			}
			set
			{
				dl[TWB.I(22028)] = value;
			}
		}

		public Size ScreenSize
		{
			get
			{
				return screenSize;
			}
			set
			{
				screenSize = value;
				// The copy in dl is text formatted with the invariant culture, so it does not
				// follow the current culture. The getter returns the field.
				dl[TWB.I(22059)] = string.Format(NumberFormatInfo.InvariantInfo, TWB.I(22080), value.Width, value.Height);
			}
		}

		public string Bootloader
		{
			get
			{
				return PHB(TWB.I(22095), string.Empty);
			}
			set
			{
				dl[TWB.I(22095)] = value;
			}
		}

		public string Baseband
		{
			get
			{
				return PHB(TWB.I(22116), string.Empty);
			}
			set
			{
				dl[TWB.I(22116)] = value;
			}
		}

		public string BatteryLevel
		{
			get
			{
				return PHB(TWB.I(22133), string.Empty);
			}
			set
			{
				dl[TWB.I(22133)] = value;
			}
		}

		public VWH BatteryStatus
		{
			get
			{
				// The stored VWH is read back as int through RHB, and a missing key gives 0.
				return (VWH)RHB(TWB.I(22158), 0);
			}
			set
			{
				dl[TWB.I(22158)] = value;
			}
		}

		public string OHB
		{
			get
			{
				return ohbText;
			}
			set
			{
				ohbText = value;
			}
		}

		public string Language
		{
			get
			{
				return PHB(TWB.I(22185), string.Empty);
			}
			set
			{
				dl[TWB.I(22185)] = value;
			}
		}

		public string TimeZone
		{
			get
			{
				return PHB(TWB.I(22202), string.Empty);
			}
			set
			{
				dl[TWB.I(22202)] = value;
			}
		}

		public bool HasRoot
		{
			get;
			set;
		}

		public string Country
		{
			get
			{
				return PHB(TWB.I(22219), string.Empty);
			}
			set
			{
				dl[TWB.I(22219)] = value;
			}
		}
		#endregion // Properties
		#region Methods

		public bool NHB(string I, out object Z)
		{
			return dl.TryGetValue(I, out Z);
		}

		/// <summary>
		/// The stored value, or the default when the key is missing, passes through EYB.I before
		/// being returned.
		/// </summary>
		public string PHB(string I, string Z)
		{
			if (!dl.TryGetValue(I, out var value))
			{
				value = Z;
			}
			return EYB.I(value);
		}

		/// <summary>
		/// The default is used only for a missing key. A stored null or a value of another type
		/// makes the cast throw.
		/// </summary>
		public bool QHB(string I, bool Z)
		{
			if (!dl.TryGetValue(I, out var value))
			{
				value = Z;
			}
			return (bool)value;
		}

		public int RHB(string I, int Z)
		{
			if (!dl.TryGetValue(I, out var value))
			{
				value = Z;
			}
			return (int)value;
		}

		#endregion // Methods

		#region Events
		public event ZALRELIN.Device.SyncCompletedHandler LU
		{
			add
			{
				ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler = syncCompleted;
				ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler2;
				do
				{
					syncCompletedHandler2 = syncCompletedHandler;
					// Lock-free subscription: the swap is retried until syncCompleted is unchanged
					// between the read and the CompareExchange, so concurrent add and remove calls
					// do not lose handlers.
					syncCompletedHandler = Interlocked.CompareExchange(ref syncCompleted, XWB.I(Delegate.Combine(syncCompletedHandler2, value)), syncCompletedHandler);
				}
				while (syncCompletedHandler != syncCompletedHandler2);
			}
			remove
			{
				ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler = syncCompleted;
				ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler2;
				do
				{
					syncCompletedHandler2 = syncCompletedHandler;
					syncCompletedHandler = Interlocked.CompareExchange(ref syncCompleted, XWB.I(Delegate.Remove(syncCompletedHandler2, value)), syncCompletedHandler);
				}
				while (syncCompletedHandler != syncCompletedHandler2);
			}
		}

        public event EventHandler MU
		{
			add
			{
				EventHandler handler = changed;
				EventHandler previous;
				do
				{
					previous = handler;
					// Same CompareExchange retry loop as LU, applied to changed; NU below applies
					// it to notified.
					handler = Interlocked.CompareExchange(ref changed, VWB.I(Delegate.Combine(previous, value)), handler);
				}
				while (handler != previous);
			}
			remove
			{
				EventHandler handler = changed;
				EventHandler previous;
				do
				{
					previous = handler;
					handler = Interlocked.CompareExchange(ref changed, VWB.I(Delegate.Remove(previous, value)), handler);
				}
				while (handler != previous);
			}
		}
		public event SWH NU
		{
			add
			{
				SWH handler = notified;
				SWH previous;
				do
				{
					previous = handler;
					handler = Interlocked.CompareExchange(ref notified, DYB.I(Delegate.Combine(previous, value)), handler);
				}
				while (handler != previous);
			}
			remove
			{
				SWH handler = notified;
				SWH previous;
				do
				{
					previous = handler;
					handler = Interlocked.CompareExchange(ref notified, DYB.I(Delegate.Remove(previous, value)), handler);
				}
				while (handler != previous);
			}
		}
        #endregion // Events
        private string identifier;
        /// <summary>
        /// Always reports AHK.I.
        /// </summary>
        public AHK CB 
        {
			get 
			{ 
				return AHK.I;
			}
		}
        public ZGK SyncState
        {
            get 
			{ 
				return syncState; 
			}
            set 
			{ 
				syncState = value; 
			}
        }

        public int SyncVersion 
        {
            get 
			{ 
				return syncVersion;
			}
            set 
			{ 
				syncVersion = value; 
			}
        }
    }

	/// <summary>
	/// String-to-object dictionary that also serves as the RWH view; each RWH member forwards to
	/// the matching Dictionary member.
	/// </summary>
	public class MTB : Dictionary<string, object>, RWH, System.Collections.ICollection, System.Collections.IEnumerable
	{
		/// <summary>
		/// Hides the generic enumerator, so foreach over a variable typed MTB yields object items
		/// rather than KeyValuePair.
		/// </summary>
		public IDictionaryEnumerator GetEnumerator()
		{
			return base.GetEnumerator();
		}
		ICollection RWH.Keys
		{
			get
			{
				return Keys;
			}
		}
		ICollection RWH.Values
		{
			get
			{
				return Values;
			}
		}

		bool RWH.EB(string I)
		{
			return ContainsKey(I);
		}

		bool RWH.FB(object I)
		{
			return ContainsValue(I);
		}

		bool RWH.GB(string I, out object Z)
		{
			return TryGetValue(I, out Z);
		}

		object RWH.get_HB(string I)
		{
			// Throws KeyNotFoundException for a missing key, unlike RWH.GB, which returns false.
			return base[I];
		}
        public MTB()
        {
        }

        public MTB(Dictionary<string, object> I)
            : base(I)
        {
        }
    }
}
