// Stands in for the MonoMac library's MonoMac.AppKit window classes: NSWindow, its delegate
// model, NSAlert and NSImage, as plain managed objects.
using System;
using System.IO;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	[Register ("NSWindow", true)]
	public class NSWindow : NSObject
	{
		[Export ("init")]
		public NSWindow ()
		{
		}

		public NSWindow (IntPtr handle) : base (handle)
		{
		}

		public NSWindowDelegate Delegate { get; set; }

		/// <summary>Raised by Close, with the NSNotification (whose Object is the window) as sender.</summary>
		public event EventHandler WillClose;

		public NSWindow AttachedSheet {
			get { return NSApplication.SharedApplication.SheetOf (this); }
		}

		public void OrderOut (NSObject sender)
		{
			// Nothing to hide: the stand-in's windows are not drawn.
		}

		public void Close ()
		{
			EventHandler handler = WillClose;
			if (handler != null)
				handler (new NSNotification (this), EventArgs.Empty);
		}
	}

	[Register ("NSWindowDelegate", true)]
	[Model]
	public class NSWindowDelegate : NSObject
	{
		[Export ("init")]
		public NSWindowDelegate ()
		{
		}

		public NSWindowDelegate (IntPtr handle) : base (handle)
		{
		}

		[Export ("windowDidEndSheet:")]
		public virtual void DidEndSheet (NSNotification notification)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}
	}

	/// <summary>
	/// The codes of an alert's buttons as the window framework's alerts return them: the first
	/// (default) button 1, the second 0.
	/// </summary>
	public enum NSAlertResult
	{
		ButtonFirst = 1,
		ButtonSecond = 0,
	}

	/// <summary>
	/// An alert runs as a modal session of its window; whoever answers it ends that session with
	/// the button's code (NSApplication.StopModalWithCode).
	/// </summary>
	[Register ("NSAlert", true)]
	public class NSAlert : NSObject
	{
		NSWindow window;

		[Export ("init")]
		public NSAlert ()
		{
		}

		public NSAlert (IntPtr handle) : base (handle)
		{
		}

		public NSWindow Window {
			get { return window ?? (window = new NSWindow ()); }
		}

		public int RunModal ()
		{
			int code = NSApplication.SharedApplication.RunModalForWindow (Window);
			Window.OrderOut (this);
			return code;
		}

		/// <summary>Runs the alert as a sheet on <paramref name="window"/> until it is answered.</summary>
		public int RunSheetModal (NSWindow window)
		{
			NSApplication app = NSApplication.SharedApplication;
			app.BeginSheet (Window, window);
			int code = app.RunModalForWindow (Window);
			app.EndSheet (Window, code);
			Window.OrderOut (this);
			return code;
		}
	}

	[Register ("NSImage", true)]
	public class NSImage : NSObject
	{
		public NSImage (IntPtr handle) : base (handle)
		{
		}

		/// <summary>An image read from a file (initWithContentsOfFile:); fails as nil when it cannot be read.</summary>
		public NSImage (string fileName) : base (NSObjectFlag.Empty)
		{
			if (!File.Exists (fileName))
				throw new Exception ("Could not initialize an instance of the type 'NSImage': the native 'initWithContentsOfFile:' method returned nil.");
			LibObjc.SetValue (Handle, File.ReadAllBytes (fileName));
		}
	}

	[Register ("NSWorkspace", true)]
	public class NSWorkspace : NSObject
	{
		static NSWorkspace shared;

		public NSWorkspace (IntPtr handle) : base (handle)
		{
		}

		NSWorkspace () : base (NSObjectFlag.Empty)
		{
		}

		public static NSWorkspace SharedWorkspace {
			get { return shared ?? (shared = new NSWorkspace ()); }
		}

		/// <summary>Opens the address with the system's opener; false when it cannot.</summary>
		public bool OpenUrl (NSUrl url)
		{
			return Start (url.ToString ());
		}

		public bool LaunchApplication (string appName)
		{
			return Start (appName);
		}

		static bool Start (string what)
		{
			try {
				System.Diagnostics.Process.Start (what);
				return true;
			} catch (Exception) {
				return false;
			}
		}
	}
}
