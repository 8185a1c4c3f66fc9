// Stands in for a native class that a binding wraps (the registration controller and manager, the
// helper service and its suite info, the updater, the iTunes utilities): it prints each message
// the program sends it and answers with nothing, the value of an object that holds no data: no
// registration, no e-mail, no count. The registration stand-ins therefore answer unregistered.
using System;
using System.Collections.Generic;
using System.Reflection;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Host
{
	class StandIn
	{
		readonly Type binding;
		readonly Dictionary<string, NSWindow> windows = new Dictionary<string, NSWindow> ();

		protected StandIn (Type binding)
		{
			this.binding = binding;
		}

		/// <summary>Registers a stand-in under the native class name that the binding <typeparamref name="T"/> wraps.</summary>
		public static void Register<T> () where T : NSObject
		{
			LibObjc.RegisterClass (NameOf (typeof (T)), typeof (StandIn<T>));
		}

		public static string NameOf (Type binding)
		{
			return ((RegisterAttribute) Attribute.GetCustomAttribute (binding, typeof (RegisterAttribute), false)).Name;
		}

		/// <summary>The method or property accessor of <paramref name="type"/> exported as <paramref name="selector"/>.</summary>
		public static MethodInfo Exported (Type type, string selector)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
			foreach (MethodInfo m in type.GetMethods (flags)) {
				ExportAttribute e = (ExportAttribute) Attribute.GetCustomAttribute (m, typeof (ExportAttribute));
				if (e != null && e.Selector == selector)
					return m;
			}
			return null;
		}

		[Export ("forwardInvocation:")]
		public object Forward (string selector, object [] args)
		{
			Console.Out.WriteLine ("[{0} {1}]", NameOf (binding), Format.Message (selector, args));
			Console.Out.Flush ();
			return Answer (selector, args);
		}

		/// <summary>
		/// What the object answers: a window it shows (the same one each time it is asked), a new
		/// alert, or the zero of the binding's return type.
		/// </summary>
		protected virtual object Answer (string selector, object [] args)
		{
			MethodInfo m = Exported (binding, selector);
			Type type = m == null ? typeof (void) : m.ReturnType;
			if (type == typeof (NSWindow)) {
				NSWindow window;
				lock (windows)
					if (!windows.TryGetValue (selector, out window))
						windows [selector] = window = new NSWindow ();
				return window;
			}
			if (type == typeof (NSAlert))
				return new NSAlert ();
			if (type.IsEnum)
				return Activator.CreateInstance (Enum.GetUnderlyingType (type));
			if (type.IsPrimitive)
				return Activator.CreateInstance (type);
			return null;
		}
	}

	class StandIn<T> : StandIn where T : NSObject
	{
		public StandIn () : base (typeof (T))
		{
		}
	}

	/// <summary>Stands in for the window framework's TransUtils: the version of the system the program runs on.</summary>
	class TransUtilsStandIn
	{
		[Export ("osVersionMajor")]
		public static int MacOSXVersionMajor ()
		{
			return Environment.OSVersion.Version.Major;
		}

		[Export ("osVersionMinor")]
		public static int MacOSXVersionMinor ()
		{
			return Environment.OSVersion.Version.Minor;
		}

		[Export ("osVersionBugFix")]
		public static int MacOSXVersionBugFix ()
		{
			return Math.Max (Environment.OSVersion.Version.Build, 0);
		}
	}
}
