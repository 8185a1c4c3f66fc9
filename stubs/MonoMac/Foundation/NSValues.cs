// Stands in for the MonoMac library's smaller Foundation classes: NSDate, NSData, NSUrl, NSBundle,
// NSError, NSNotification, NSThread and NSAutoreleasePool, each holding its value in managed code.
using System;
using System.IO;
using System.Net;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSDate", true)]
	public class NSDate : NSObject
	{
		public NSDate (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("NSData", true)]
	public class NSData : NSObject
	{
		public NSData (IntPtr handle) : base (handle)
		{
		}

		NSData (byte [] bytes) : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, bytes);
		}

		public uint Length {
			get { return (uint) ((byte []) LibObjc.ValueOf (Handle)).Length; }
		}

		/// <summary>The bytes at a file or web address; null when they cannot be read.</summary>
		public static NSData FromUrl (NSUrl url)
		{
			try {
				using (WebClient client = new WebClient ())
					return new NSData (client.DownloadData (url.ToString ()));
			} catch (Exception) {
				return null;
			}
		}

		public bool Save (string file, bool auxiliaryFile, out NSError error)
		{
			error = null;
			try {
				File.WriteAllBytes (file, (byte []) LibObjc.ValueOf (Handle));
				return true;
			} catch (Exception e) {
				error = new NSError (e.Message);
				return false;
			}
		}
	}

	[Register ("NSUrl", true)]
	public class NSUrl : NSObject
	{
		public NSUrl (IntPtr handle) : base (handle)
		{
		}

		public NSUrl (string urlString) : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, new Uri (urlString, UriKind.Absolute).AbsoluteUri);
		}

		public static NSUrl FromFilename (string url)
		{
			return new NSUrl (new Uri (Path.GetFullPath (url)).AbsoluteUri);
		}

		public override string ToString ()
		{
			return (string) LibObjc.ValueOf (Handle);
		}
	}

	[Register ("NSBundle", true)]
	public class NSBundle : NSObject
	{
		static NSBundle main;

		public NSBundle (IntPtr handle) : base (handle)
		{
		}

		NSBundle (string path) : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, path);
		}

		/// <summary>The program's bundle: the folder its assemblies run from.</summary>
		public static NSBundle MainBundle {
			get { return main ?? (main = new NSBundle (AppDomain.CurrentDomain.BaseDirectory.TrimEnd (Path.DirectorySeparatorChar))); }
		}

		public string ResourcePath {
			get { return (string) LibObjc.ValueOf (Handle); }
		}
	}

	[Register ("NSError", true)]
	public class NSError : NSObject
	{
		public NSError (IntPtr handle) : base (handle)
		{
		}

		internal NSError (string description) : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, description);
		}

		public override string ToString ()
		{
			return (string) LibObjc.ValueOf (Handle);
		}
	}

	[Register ("NSNotification", true)]
	public class NSNotification : NSObject
	{
		public NSNotification (IntPtr handle) : base (handle)
		{
		}

		internal NSNotification (NSObject obj) : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, obj);
		}

		/// <summary>The object that posted the notification.</summary>
		public NSObject Object {
			get { return (NSObject) LibObjc.ValueOf (Handle); }
		}
	}

	[Register ("NSThread", true)]
	public class NSThread : NSObject
	{
		public NSThread (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("NSAutoreleasePool", true)]
	public class NSAutoreleasePool : NSObject
	{
		[Export ("init")]
		public NSAutoreleasePool ()
		{
		}
	}
}
