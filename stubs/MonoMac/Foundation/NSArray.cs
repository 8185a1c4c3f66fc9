// Stands in for the MonoMac library's MonoMac.Foundation.NSArray and NSMutableArray: an object
// handle that holds the handles of its items, each retained.
using System;
using System.Collections.Generic;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSArray", true)]
	public class NSArray : NSObject
	{
		[Export ("init")]
		public NSArray () : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, new List<IntPtr> ());
		}

		public NSArray (IntPtr handle) : base (handle)
		{
		}

		internal List<IntPtr> Items {
			get { return (List<IntPtr>) LibObjc.ValueOf (Handle); }
		}

		public uint Count {
			get { return (uint) Items.Count; }
		}

		public IntPtr ValueAt (uint idx)
		{
			return Items [(int) idx];
		}

		public static T [] ArrayFromHandle<T> (IntPtr handle) where T : NSObject
		{
			if (handle == IntPtr.Zero)
				return null;
			List<IntPtr> items = (List<IntPtr>) LibObjc.ValueOf (handle);
			T [] ret = new T [items.Count];
			for (int i = 0; i < ret.Length; i++)
				ret [i] = Runtime.GetNSObject<T> (items [i]);
			return ret;
		}
	}

	[Register ("NSMutableArray", true)]
	public class NSMutableArray : NSArray
	{
		[Export ("init")]
		public NSMutableArray ()
		{
		}

		public NSMutableArray (IntPtr handle) : base (handle)
		{
		}

		public void Add (NSObject obj)
		{
			if (obj == null)
				throw new ArgumentNullException ("obj");
			obj.Retain ();
			Items.Add (obj.Handle);
		}
	}
}
