// Stands in for the window framework's Transface: a console. It prints each message the program
// sends the window, and each line typed on standard input is one user action, sent to the
// window's delegate as "selector arg …" (plain text, numbers, YES/NO, enum names, and
// dictionaries or arrays as JSON). A line "@answer CODE" answers the open alert, modal window or
// sheet (whose status the window then reads as CODE);
// "@plug {…}" and "@unplug {…}" plug a USB device in and out (see Plug).
// The end of the input closes the program.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using MobileTrans.UI;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using ZALRELIN.USBDeviceNotifier;

namespace Host
{
	class ConsoleWindow : StandIn
	{
		IntPtr windowDelegate;
		IntPtr collectDelegate;
		int sheetCode;

		public ConsoleWindow () : base (typeof (Transface))
		{
			Console.Out.WriteLine ("Transface console open: type \"selector arg ...\" for a user action, \"@answer CODE\" for an alert.");
			Console.Out.Flush ();
			Thread reader = new Thread (Read) { IsBackground = true, Name = "console" };
			reader.Start ();
		}

		protected override object Answer (string selector, object [] args)
		{
			if (selector == "setDelegate:")
				windowDelegate = (IntPtr) args [0];
			else if (selector == "setCollectDelegate:")
				collectDelegate = (IntPtr) args [0];
			else if (selector == "trialLimitWindowReturnStatus")
				return sheetCode;
			return base.Answer (selector, args);
		}

		void Read ()
		{
			string line;
			while ((line = Console.In.ReadLine ()) != null) {
				string action = line;
				NSApplication.SharedApplication.BeginInvokeOnMainThread (() => Act (action));
			}
			NSApplication.SharedApplication.BeginInvokeOnMainThread (() => NSApplication.SharedApplication.Terminate (null));
		}

		static void Say (string text)
		{
			Console.Out.WriteLine (text);
			Console.Out.Flush ();
		}

		/// <summary>
		/// "@plug {…}" or "@unplug {…}": a USB device plugged in or out, announced through the USB
		/// watcher with the properties the native watcher reports (locationID, USB Product Name, USB
		/// Serial Number, idVendor, idProduct as text, DeviceInterface: its interfaces' numbers; for
		/// a Windows phone, USB Address, USB Vendor Name and Folder: its device number, maker and
		/// folder for the MTP phone's stand-in; for a Nokia phone, Folder: its folder for the PC
		/// Suite's stand-in).
		/// </summary>
		static void Plug (string selector, List<string> tokens)
		{
			NSDictionary properties = null;
			try {
				if (tokens.Count == 1)
					properties = (NSDictionary) Runtime.GetNSObject ((IntPtr) Format.Argument (tokens [0], typeof (NSDictionary)));
			} catch (Exception) {
			}
			if (properties == null) {
				Say ("refused: " + selector + " takes one JSON object, the USB device's properties");
				return;
			}
			try {
				if (!PlugWindowsPhone (properties, selector == "@plug"))
					PlugNokia (properties, selector == "@plug");
				USBNotifier.Announce (properties, selector == "@plug");
				Say (selector + " -> done");
			} catch (Exception e) {
				Say ("error: " + selector + ": " + e);
			}
		}

		/// <summary>A property as text (a number as its digits), null when missing.</summary>
		static string Text (NSDictionary properties, string key)
		{
			NSObject value = properties.ObjectForKey (new NSString (key));
			return value == null ? null : value.ToString ();
		}

		/// <summary>
		/// A Windows phone (an interface of class, subclass and protocol 255) is plugged into the MTP
		/// phone's stand-in as well, with its USB numbers (device number "USB Address", else -1, which
		/// no device number matches) and folder: "Folder" on the line, else WinPhone/SERIAL in the home
		/// folder; unplugged by its serial number. False for another device.
		/// </summary>
		static bool PlugWindowsPhone (NSDictionary properties, bool plugged)
		{
			string serial = Text (properties, "USB Serial Number");
			if (!plugged)
				return MTP.StandIn.Phones.Unplug (serial);
			NSArray interfaces = properties.ObjectForKey (new NSString ("DeviceInterface")) as NSArray;
			bool windowsPhone = false;
			for (uint i = 0; interfaces != null && i < interfaces.Count; i++) {
				NSDictionary face = Runtime.GetNSObject (interfaces.ValueAt (i)) as NSDictionary;
				windowsPhone |= face != null && Text (face, "bInterfaceClass") == "255" && Text (face, "bInterfaceSubClass") == "255" && Text (face, "bInterfaceProtocol") == "255";
			}
			if (windowsPhone)
				MTP.StandIn.Phones.Plug (int.Parse (Text (properties, "idVendor")), int.Parse (Text (properties, "idProduct")), uint.Parse (Text (properties, "locationID")), int.Parse (Text (properties, "USB Address") ?? "-1"),
					serial, Text (properties, "USB Vendor Name"), Text (properties, "USB Product Name"), Text (properties, "Folder") ?? System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "WinPhone", serial));
			return windowsPhone;
		}

		/// <summary>
		/// A Nokia phone (vendor 1057) is plugged into the PC Suite's stand-in as well, with its
		/// folder: "Folder" on the line, else Nokia/SERIAL in the home folder.
		/// </summary>
		static void PlugNokia (NSDictionary properties, bool plugged)
		{
			if (Text (properties, "idVendor") != "1057")
				return;
			string serial = Text (properties, "USB Serial Number");
			if (plugged)
				PCSuite.StandIn.Phones.Plug (serial, Text (properties, "USB Product Name"), Text (properties, "Folder") ?? System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "Nokia", serial));
			else
				PCSuite.StandIn.Phones.Unplug (serial);
		}

		/// <summary>Sends one typed action to the delegate that answers its selector and prints the answer.</summary>
		void Act (string line)
		{
			List<string> tokens = Format.Split (line);
			if (tokens.Count == 0) {
				Say ("refused: an empty line is no action; type \"selector arg ...\"");
				return;
			}
			string selector = tokens [0];
			tokens.RemoveAt (0);
			if (selector == "@answer") {
				int code;
				if (tokens.Count != 1 || !int.TryParse (tokens [0], out code)) {
					Say ("refused: @answer takes one number, the code of the button");
					return;
				}
				// A sheet open on the modal window is answered by its button: it closes, and the
				// window reads the code as the sheet's status.
				NSWindow modal = NSApplication.SharedApplication.ModalWindow;
				NSWindow sheet = modal == null ? null : modal.AttachedSheet;
				Say ("@answer -> " + code);
				if (sheet != null) {
					sheetCode = code;
					sheet.Close ();
				} else
					NSApplication.SharedApplication.StopModalWithCode (code);
				return;
			}
			if (selector == "@plug" || selector == "@unplug") {
				Plug (selector, tokens);
				return;
			}
			MethodInfo m = Exported (typeof (TransfaceDelegate), selector);
			IntPtr receiver = windowDelegate;
			if (m == null) {
				m = Exported (typeof (TransfaceDataCollectDelegate), selector);
				receiver = collectDelegate;
			}
			if (m == null) {
				Say ("refused: the window sends no \"" + selector + "\"");
				return;
			}
			ParameterInfo [] ps = m.GetParameters ();
			if (tokens.Count != ps.Length) {
				Say ("refused: " + selector + " takes " + ps.Length + " argument(s), not " + tokens.Count);
				return;
			}
			if (receiver == IntPtr.Zero) {
				Say ("refused: the program has set no delegate that answers " + selector);
				return;
			}
			object [] args = new object [ps.Length];
			for (int i = 0; i < ps.Length; i++) {
				try {
					args [i] = Format.Argument (tokens [i], ps [i].ParameterType);
				} catch (Exception e) {
					Say ("refused: argument " + (i + 1) + " of " + selector + " (" + tokens [i] + "): " + e.Message);
					return;
				}
			}
			try {
				IntPtr sel = Selector.GetHandle (selector);
				Type type = m.ReturnType;
				string answer;
				if (type == typeof (void)) {
					LibObjc.objc_msgSend (receiver, sel, args);
					answer = "done";
				} else if (type == typeof (bool)) {
					answer = Format.Value (LibObjc.objc_msgSend<bool> (receiver, sel, args));
				} else if (type.IsEnum || type.IsPrimitive) {
					answer = Format.Value (LibObjc.objc_msgSend<long> (receiver, sel, args));
				} else {
					answer = Format.Value (LibObjc.objc_msgSend<IntPtr> (receiver, sel, args));
				}
				Say (selector + " -> " + answer);
			} catch (Exception e) {
				Say ("error: " + selector + ": " + e);
			}
		}
	}
}
