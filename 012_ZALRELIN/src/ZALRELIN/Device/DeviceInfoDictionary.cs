/*
 * A string-to-object Dictionary that also implements IDeviceInfoDictionary. Each interface member
 * is explicit and forwards to the base Dictionary, so the interface view is read-only and writes
 * need the concrete type.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ZALRELIN.Device
{
    public class DeviceInfoDictionary : Dictionary<string, Object>, IDeviceInfoDictionary
    {
		#region Constructors

		public DeviceInfoDictionary() :
			base() { }

		public DeviceInfoDictionary(Dictionary<string, Object> dict) :
			base(dict) { }
		#endregion

		#region IDeviceInfoDictionary Members

		ICollection IDeviceInfoDictionary.Keys
		{
			get { return this.Keys; }
		}
		ICollection IDeviceInfoDictionary.Values
		{
			get { return this.Values; }
		}
		bool IDeviceInfoDictionary.ContainsKey(string key)
		{
			return this.ContainsKey(key);
		}
		bool IDeviceInfoDictionary.ContainsValue(Object value)
		{
			return this.ContainsValue(value);
		}
		Object IDeviceInfoDictionary.this[string key]
		{
			get
			{
				// The cast selects the Dictionary indexer rather than this explicit one. A missing
				// key throws KeyNotFoundException.
				return ((Dictionary<string, Object>)this)[key];
			}
		}
		bool IDeviceInfoDictionary.TryGetValue(string key, out Object value)
		{
			return this.TryGetValue(key, out value);
		}
		public new IDictionaryEnumerator GetEnumerator()
		{
			// Hides the struct enumerator of the base class. The boxed Dictionary enumerator
			// implements IDictionaryEnumerator, so the cast succeeds.
			return (IDictionaryEnumerator)base.GetEnumerator();
		}
		#endregion
	}
}
