// Stands in for the MonoMac library's MonoMac.Foundation.NSDictionary: an object handle that holds
// its key and value handles, each retained; it reads XML property lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSDictionary", true)]
	public class NSDictionary : NSObject
	{
		public NSDictionary (IntPtr handle) : base (handle)
		{
		}

		NSDictionary (NSObject [] objects, NSObject [] keys) : base (NSObjectFlag.Empty)
		{
			List<KeyValuePair<IntPtr, IntPtr>> entries = new List<KeyValuePair<IntPtr, IntPtr>> ();
			for (int i = 0; i < keys.Length; i++) {
				keys [i].Retain ();
				objects [i].Retain ();
				entries.Add (new KeyValuePair<IntPtr, IntPtr> (keys [i].Handle, objects [i].Handle));
			}
			LibObjc.SetValue (Handle, entries);
		}

		/// <summary>Reads the dictionary of an XML property list file (initWithContentsOfFile:).</summary>
		public NSDictionary (string fileName) : this (ReadPlist (fileName))
		{
		}

		NSDictionary (NSDictionary read) : base (read.Handle)
		{
			read.Dispose ();
		}

		List<KeyValuePair<IntPtr, IntPtr>> Entries {
			get { return (List<KeyValuePair<IntPtr, IntPtr>>) LibObjc.ValueOf (Handle); }
		}

		public NSObject [] Keys {
			get { return Entries.ConvertAll (e => Runtime.GetNSObject (e.Key)).ToArray (); }
		}

		/// <summary>The value under an equal key (the same object, or one holding an equal value); null if none.</summary>
		public NSObject ObjectForKey (NSObject key)
		{
			object value = LibObjc.ValueOf (key.Handle);
			foreach (KeyValuePair<IntPtr, IntPtr> e in Entries) {
				object k = LibObjc.ValueOf (e.Key);
				if (e.Key == key.Handle || (value != null && value.Equals (k)))
					return Runtime.GetNSObject (e.Value);
			}
			return null;
		}

		public static NSDictionary FromObjectsAndKeys (object [] objects, object [] keys)
		{
			if (objects.Length != keys.Length)
				throw new ArgumentException ("objects and keys arrays have different sizes");
			return new NSDictionary (Array.ConvertAll (objects, FromObject), Array.ConvertAll (keys, FromObject));
		}

		internal static NSObject FromObject (object obj)
		{
			if (obj is NSObject)
				return (NSObject) obj;
			if (obj is string)
				return new NSString ((string) obj);
			if (obj is bool || obj is IConvertible && obj.GetType ().IsPrimitive)
				return new NSNumber (obj);
			throw new ArgumentException ("Cannot convert " + obj + " to an NSObject");
		}

		static NSDictionary ReadPlist (string fileName)
		{
			XmlDocument doc = new XmlDocument { XmlResolver = null };
			try {
				doc.Load (fileName);
			} catch (Exception e) {
				throw new Exception ("Could not initialize an instance of the type 'NSDictionary': the native 'initWithContentsOfFile:' method returned nil.", e);
			}
			foreach (XmlNode n in doc.DocumentElement.ChildNodes)
				if (n is XmlElement)
					return (NSDictionary) ReadValue ((XmlElement) n);
			throw new FormatException (fileName + " holds no property list");
		}

		static NSObject ReadValue (XmlElement e)
		{
			List<NSObject> items = new List<NSObject> ();
			List<NSObject> keys = new List<NSObject> ();
			foreach (XmlNode n in e.ChildNodes) {
				XmlElement c = n as XmlElement;
				if (c == null)
					continue;
				if (c.Name == "key")
					keys.Add (new NSString (c.InnerText));
				else
					items.Add (ReadValue (c));
			}
			switch (e.Name) {
			case "dict":
				return new NSDictionary (items.ToArray (), keys.ToArray ());
			case "array":
				NSMutableArray array = new NSMutableArray ();
				items.ForEach (array.Add);
				return array;
			case "string":
				return new NSString (e.InnerText);
			case "integer":
				return new NSNumber (long.Parse (e.InnerText, CultureInfo.InvariantCulture));
			case "real":
				return new NSNumber (double.Parse (e.InnerText, CultureInfo.InvariantCulture));
			case "true":
			case "false":
				return new NSNumber (e.Name == "true");
			}
			throw new FormatException ("Unsupported property list element <" + e.Name + ">");
		}
	}
}
