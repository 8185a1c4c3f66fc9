// Stands in for the MonoMac library's MonoMac.AppKit.NSApplication: the main run loop, modal
// sessions and sheets, in managed code.
using System;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	[Register ("NSApplication", true)]
	public class NSApplication : NSObject
	{
		class Session
		{
			public NSWindow Window;
			public bool Stopped;
			public int Code;
		}

		class Sheet
		{
			public NSWindow DocWindow;
			public NSObject Delegate;
			public Selector DidEnd;
			public IntPtr Context;
			public NSAction OnEnded;
		}

		static NSApplication shared;
		readonly Stack<Session> modal = new Stack<Session> ();
		readonly Dictionary<NSWindow, Sheet> sheets = new Dictionary<NSWindow, Sheet> ();
		volatile bool terminated;

		public NSApplication (IntPtr handle) : base (handle)
		{
		}

		NSApplication () : base (NSObjectFlag.Empty)
		{
		}

		public static NSApplication SharedApplication {
			get { return shared ?? (shared = new NSApplication ()); }
		}

		/// <summary>Makes the calling thread the main thread, which Main then runs.</summary>
		public static void Init ()
		{
			MainLoop.SetMainThread ();
			shared = SharedApplication;
		}

		/// <summary>Tells the delegate the program has launched, then runs the main loop until Terminate.</summary>
		public static void Main (string [] args)
		{
			NSApplication app = SharedApplication;
			IntPtr launched = Selector.GetHandle ("applicationDidFinishLaunching:");
			if (app.Delegate != null && LibObjc.RespondsTo (app.Delegate.Handle, launched))
				LibObjc.objc_msgSend (app.Delegate.Handle, launched, new NSNotification (app).Handle);
			MainLoop.Run (() => app.terminated);
		}

		public NSObject Delegate { get; set; }

		public NSWindow ModalWindow {
			get { return modal.Count == 0 ? null : modal.Peek ().Window; }
		}

		/// <summary>Runs the loop for a window until StopModal or StopModalWithCode, and returns the code.</summary>
		public int RunModalForWindow (NSWindow theWindow)
		{
			Session s = new Session { Window = theWindow };
			modal.Push (s);
			try {
				MainLoop.Run (() => s.Stopped || terminated);
			} finally {
				modal.Pop ();
			}
			return s.Code;
		}

		/// <summary>Ends the innermost modal session with NSRunStoppedResponse (-1000).</summary>
		public void StopModal ()
		{
			StopModalWithCode (-1000);
		}

		public void StopModalWithCode (int returnCode)
		{
			foreach (Session s in modal) {
				if (!s.Stopped) {
					s.Stopped = true;
					s.Code = returnCode;
					break;
				}
			}
			MainLoop.Wake ();
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow)
		{
			BeginSheet (sheet, docWindow, null, null, IntPtr.Zero);
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow, NSObject modalDelegate, Selector didEndSelector, IntPtr contextInfo)
		{
			sheets [sheet] = new Sheet { DocWindow = docWindow, Delegate = modalDelegate, DidEnd = didEndSelector, Context = contextInfo };
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow, NSAction onEnded)
		{
			BeginSheet (sheet, docWindow);
			sheets [sheet].OnEnded = onEnded;
		}

		/// <summary>The sheet that is open on a window, if any.</summary>
		internal NSWindow SheetOf (NSWindow docWindow)
		{
			foreach (KeyValuePair<NSWindow, Sheet> s in sheets)
				if (s.Value.DocWindow == docWindow)
					return s.Key;
			return null;
		}

		public void EndSheet (NSWindow sheet)
		{
			EndSheet (sheet, 0);
		}

		/// <summary>
		/// Sends the sheet's did-end selector (sheet, returnCode, contextInfo) to its modal delegate
		/// or runs its completion, then sends windowDidEndSheet: to the delegate of the window that
		/// held it.
		/// </summary>
		public void EndSheet (NSWindow sheet, int returnCode)
		{
			Sheet s;
			if (sheet == null || !sheets.TryGetValue (sheet, out s))
				return;
			sheets.Remove (sheet);
			if (s.Delegate != null && s.DidEnd != null)
				LibObjc.objc_msgSend (s.Delegate.Handle, s.DidEnd.Handle, sheet.Handle, returnCode, s.Context);
			if (s.OnEnded != null)
				s.OnEnded ();
			IntPtr didEndSheet = Selector.GetHandle ("windowDidEndSheet:");
			if (s.DocWindow != null && s.DocWindow.Delegate != null && LibObjc.RespondsTo (s.DocWindow.Delegate.Handle, didEndSheet))
				LibObjc.objc_msgSend (s.DocWindow.Delegate.Handle, didEndSheet, new NSNotification (s.DocWindow).Handle);
		}

		/// <summary>Ends every run loop, so that Main returns.</summary>
		public void Terminate (NSObject sender)
		{
			terminated = true;
			MainLoop.Wake ();
		}
	}
}
