// Stands in for the Objective-C runtime (libobjc) under the MonoMac library: classes, selectors and
// objects are handles in one managed table, and objc_msgSend dispatches in managed code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	/// <summary>
	/// A message goes, in this order, to the managed NSObject's [Export]ed method (one that a class
	/// outside the bindings declares or overrides, as the registrar would register it), to the
	/// stand-in native class registered under the receiver's class name (RegisterClass), or to the
	/// methods every NSObject answers (alloc, init, retain, release, autorelease). A message none
	/// of these answers goes to the stand-in's forwardInvocation: method, if it has one, as the
	/// selector's name and the raw arguments (handles, numbers); anything else fails as an
	/// unrecognized selector. A message to nil returns zero.
	/// </summary>
	public static class LibObjc
	{
		sealed class ClassInfo
		{
			public IntPtr Handle;
			public string Name;
			public ClassInfo Super;
			public Type Native;
			public Type Managed;
		}

		sealed class ObjectInfo
		{
			public IntPtr Handle;
			public ClassInfo Class;
			public object Native;
			public NSObject Managed;
			public int RetainCount = 1;
			public IntPtr Super;
		}

		static readonly object gate = new object ();
		static long next = 0x1000;
		static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object> ();
		static readonly Dictionary<string, ClassInfo> classes = new Dictionary<string, ClassInfo> ();
		static readonly Dictionary<string, IntPtr> selectors = new Dictionary<string, IntPtr> ();
		static readonly ConditionalWeakTable<object, ObjectInfo> natives = new ConditionalWeakTable<object, ObjectInfo> ();

		static IntPtr NewHandle ()
		{
			return new IntPtr (++next);
		}

		/// <summary>
		/// Registers a stand-in for the native class <paramref name="name"/>: alloc creates an
		/// instance of <paramref name="implementation"/>, and its public [Export]ed methods answer
		/// the messages (static ones answer class messages).
		/// </summary>
		public static IntPtr RegisterClass (string name, Type implementation)
		{
			lock (gate) {
				ClassInfo c = Define (name, null);
				c.Native = implementation;
				return c.Handle;
			}
		}

		static ClassInfo Define (string name, ClassInfo super)
		{
			ClassInfo c;
			if (!classes.TryGetValue (name, out c)) {
				c = new ClassInfo { Handle = NewHandle (), Name = name, Super = super };
				classes [name] = c;
				table [c.Handle] = c;
			}
			return c;
		}

		/// <summary>
		/// objc_getClass: a registered class, else a managed class of that name (one outside the
		/// bindings, a model, or one of this library's own), else zero.
		/// </summary>
		public static IntPtr GetClass (string name)
		{
			lock (gate) {
				ClassInfo c;
				if (classes.TryGetValue (name, out c))
					return c.Handle;
			}
			foreach (Type type in RegisteredTypes (name)) {
				if (!IsBinding (type) || type.Assembly == typeof (LibObjc).Assembly)
					return GetClass (type);
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// The class of a managed type: the native class a binding wraps, or the class that
		/// registers a managed type, under its superclass.
		/// </summary>
		internal static IntPtr GetClass (Type type)
		{
			RegisterAttribute reg = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
			string name = reg != null && reg.Name != null ? reg.Name : type.FullName;
			if (IsBinding (type) && type.Assembly != typeof (LibObjc).Assembly) {
				lock (gate) {
					ClassInfo c;
					return classes.TryGetValue (name, out c) ? c.Handle : IntPtr.Zero;
				}
			}
			IntPtr super = type == typeof (NSObject) ? IntPtr.Zero : GetClass (type.BaseType);
			lock (gate) {
				ClassInfo c = Define (name, super == IntPtr.Zero ? null : (ClassInfo) table [super]);
				if (c.Managed == null)
					c.Managed = type;
				return c.Handle;
			}
		}

		public static string GetClassName (IntPtr cls)
		{
			lock (gate) {
				object o;
				return table.TryGetValue (cls, out o) && o is ClassInfo ? ((ClassInfo) o).Name : null;
			}
		}

		internal static IntPtr ClassOf (IntPtr obj)
		{
			lock (gate) {
				object o;
				return table.TryGetValue (obj, out o) && o is ObjectInfo ? ((ObjectInfo) o).Class.Handle : IntPtr.Zero;
			}
		}

		public static IntPtr GetSelector (string name)
		{
			lock (gate) {
				IntPtr sel;
				if (!selectors.TryGetValue (name, out sel)) {
					sel = NewHandle ();
					selectors [name] = sel;
					table [sel] = name;
				}
				return sel;
			}
		}

		public static string GetSelectorName (IntPtr sel)
		{
			lock (gate) {
				object o;
				return table.TryGetValue (sel, out o) ? o as string : null;
			}
		}

		static bool IsBinding (Type type)
		{
			RegisterAttribute reg = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
			return reg != null && reg.IsWrapper && !Attribute.IsDefined (type, typeof (ModelAttribute), false);
		}

		static IEnumerable<Type> RegisteredTypes (string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies ()) {
				Type [] types;
				try {
					types = a.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type t in types) {
					if (t == null || !typeof (NSObject).IsAssignableFrom (t))
						continue;
					RegisterAttribute reg = (RegisterAttribute) Attribute.GetCustomAttribute (t, typeof (RegisterAttribute), false);
					if (reg != null && reg.Name == name)
						yield return t;
				}
			}
		}

		static IntPtr Alloc (ClassInfo c)
		{
			ObjectInfo o = new ObjectInfo { Class = c };
			for (ClassInfo k = c; k != null; k = k.Super) {
				if (k.Native != null) {
					o.Native = Activator.CreateInstance (k.Native);
					natives.Add (o.Native, o);
					break;
				}
			}
			lock (gate) {
				o.Handle = NewHandle ();
				table [o.Handle] = o;
			}
			return o.Handle;
		}

		static ObjectInfo Find (IntPtr handle)
		{
			lock (gate) {
				object o;
				return table.TryGetValue (handle, out o) ? o as ObjectInfo : null;
			}
		}

		/// <summary>The handle of a stand-in native object, which it gets when first handed out.</summary>
		public static IntPtr HandleOf (object native)
		{
			if (native == null)
				return IntPtr.Zero;
			ObjectInfo o;
			if (natives.TryGetValue (native, out o))
				return o.Handle;
			lock (gate) {
				foreach (ClassInfo c in classes.Values) {
					if (c.Native == native.GetType ()) {
						o = new ObjectInfo { Class = c, Native = native, Handle = NewHandle () };
						table [o.Handle] = o;
						natives.Add (native, o);
						return o.Handle;
					}
				}
			}
			throw new ArgumentException ("No native class is registered for " + native.GetType ());
		}

		/// <summary>The stand-in native object behind a handle, if any.</summary>
		public static object NativeOf (IntPtr handle)
		{
			ObjectInfo o = Find (handle);
			return o == null ? null : o.Native;
		}

		/// <summary>The value a Foundation object holds (a string, a number, its items...).</summary>
		internal static object ValueOf (IntPtr handle)
		{
			return NativeOf (handle);
		}

		internal static void SetValue (IntPtr handle, object value)
		{
			ObjectInfo o = Find (handle);
			if (o != null)
				o.Native = value;
		}

		internal static NSObject ManagedOf (IntPtr handle)
		{
			ObjectInfo o = Find (handle);
			return o == null ? null : o.Managed;
		}

		/// <summary>The managed type that wraps the object: its managed class, or the binding of its native class.</summary>
		internal static Type ManagedTypeOf (IntPtr handle)
		{
			ObjectInfo o = Find (handle);
			for (ClassInfo c = o == null ? null : o.Class; c != null; c = c.Super) {
				if (c.Managed != null)
					return c.Managed;
				foreach (Type t in RegisteredTypes (c.Name))
					return t;
			}
			return typeof (NSObject);
		}

		internal static void Attach (IntPtr handle, NSObject managed)
		{
			ObjectInfo o = Find (handle);
			if (o != null)
				o.Managed = managed;
		}

		internal static void Detach (IntPtr handle, NSObject managed)
		{
			ObjectInfo o = Find (handle);
			if (o != null && o.Managed == managed)
				o.Managed = null;
		}

		internal static void Retain (IntPtr handle)
		{
			ObjectInfo o = Find (handle);
			if (o != null)
				lock (gate)
					o.RetainCount++;
		}

		internal static void Release (IntPtr handle)
		{
			ObjectInfo o = Find (handle);
			if (o == null)
				return;
			lock (gate) {
				if (--o.RetainCount > 0)
					return;
				table.Remove (o.Handle);
				if (o.Super != IntPtr.Zero)
					table.Remove (o.Super);
			}
		}

		/// <summary>objc_super for a receiver: messages sent to it skip the managed overrides.</summary>
		internal static IntPtr SuperOf (IntPtr handle)
		{
			ObjectInfo o = Find (handle);
			if (o == null)
				return IntPtr.Zero;
			lock (gate) {
				if (o.Super == IntPtr.Zero) {
					o.Super = NewHandle ();
					table [o.Super] = o;
				}
				return o.Super;
			}
		}

		public static void objc_msgSend (IntPtr receiver, IntPtr selector, params object [] args)
		{
			Send (receiver, selector, false, args);
		}

		public static T objc_msgSend<T> (IntPtr receiver, IntPtr selector, params object [] args)
		{
			return Result<T> (Send (receiver, selector, false, args));
		}

		public static void objc_msgSendSuper (IntPtr super, IntPtr selector, params object [] args)
		{
			Send (super, selector, true, args);
		}

		public static T objc_msgSendSuper<T> (IntPtr super, IntPtr selector, params object [] args)
		{
			return Result<T> (Send (super, selector, true, args));
		}

		static object Send (IntPtr receiver, IntPtr selector, bool super, object [] args)
		{
			if (receiver == IntPtr.Zero)
				return null;
			string sel = GetSelectorName (selector);
			object target;
			lock (gate)
				table.TryGetValue (receiver, out target);
			ClassInfo cls = target as ClassInfo;
			if (cls != null) {
				for (ClassInfo k = cls; k != null; k = k.Super) {
					MethodInfo m = k.Native == null ? null : Exported (k.Native, sel, BindingFlags.Static);
					if (m != null)
						return Invoke (m, null, args);
				}
				if (sel == "alloc")
					return Alloc (cls);
				throw Unrecognized ("+", cls.Name, sel);
			}
			ObjectInfo o = target as ObjectInfo;
			if (o == null)
				throw new InvalidOperationException ("Message " + sel + " sent to a released object " + receiver);
			if (!super && o.Managed != null) {
				MethodInfo m = ManagedExport (o.Managed.GetType (), sel);
				if (m != null)
					return Invoke (m, o.Managed, args);
			}
			if (o.Native != null) {
				MethodInfo m = Exported (o.Native.GetType (), sel, BindingFlags.Instance | BindingFlags.Static);
				if (m != null)
					return Invoke (m, m.IsStatic ? null : o.Native, args);
			}
			switch (sel) {
			case "init":
			case "autorelease":
				return o.Handle;
			case "retain":
				Retain (o.Handle);
				return o.Handle;
			case "release":
				Release (o.Handle);
				return null;
			}
			MethodInfo forward = o.Native == null ? null : Exported (o.Native.GetType (), "forwardInvocation:", BindingFlags.Instance);
			if (forward != null) {
				try {
					return ToObjC (forward.Invoke (o.Native, new object [] { sel, args }));
				} catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
					throw;
				}
			}
			throw Unrecognized ("-", o.Class.Name, sel);
		}

		/// <summary>respondsToSelector: whether a message would reach a managed or a native method.</summary>
		public static bool RespondsTo (IntPtr receiver, IntPtr selector)
		{
			ObjectInfo o = Find (receiver);
			string sel = GetSelectorName (selector);
			return o != null && ((o.Managed != null && ManagedExport (o.Managed.GetType (), sel) != null)
				|| (o.Native != null && Exported (o.Native.GetType (), sel, BindingFlags.Instance | BindingFlags.Static) != null));
		}

		static Exception Unrecognized (string kind, string cls, string sel)
		{
			return new InvalidOperationException (kind + "[" + cls + " " + sel + "]: unrecognized selector sent to " + (kind == "+" ? "class" : "instance"));
		}

		static MethodInfo Exported (Type type, string sel, BindingFlags flags)
		{
			foreach (MethodInfo m in type.GetMethods (flags | BindingFlags.Public | BindingFlags.FlattenHierarchy)) {
				ExportAttribute e = (ExportAttribute) Attribute.GetCustomAttribute (m, typeof (ExportAttribute));
				if (e != null && e.Selector == sel)
					return m;
			}
			return null;
		}

		/// <summary>
		/// The managed method that answers a selector: the [Export]ed declaration found nearest the
		/// object's type, resolved to the override the object runs. A method that a binding itself
		/// declares is the native one, so it does not count.
		/// </summary>
		static MethodInfo ManagedExport (Type type, string sel)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof (NSObject); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods (all)) {
					ExportAttribute e = (ExportAttribute) Attribute.GetCustomAttribute (m, typeof (ExportAttribute), false);
					if (e == null || e.Selector != sel)
						continue;
					MethodInfo impl = m.IsVirtual ? null : m;
					RuntimeMethodHandle root = m.GetBaseDefinition ().MethodHandle;
					for (Type d = type; impl == null; d = d.BaseType)
						foreach (MethodInfo o in d.GetMethods (all))
							if (o.IsVirtual && o.GetBaseDefinition ().MethodHandle == root) {
								impl = o;
								break;
							}
					return IsBinding (impl.DeclaringType) || Attribute.IsDefined (impl.DeclaringType, typeof (ModelAttribute), false) ? null : impl;
				}
			}
			return null;
		}

		static object Invoke (MethodInfo m, object target, object [] args)
		{
			ParameterInfo [] ps = m.GetParameters ();
			object [] values = new object [ps.Length];
			for (int i = 0; i < ps.Length; i++)
				values [i] = ToManaged (i < args.Length ? args [i] : null, ps [i].ParameterType);
			try {
				return ToObjC (m.Invoke (target, values));
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		static object ToManaged (object arg, Type type)
		{
			if ((arg is NSObject || arg is string) && type.IsInstanceOfType (arg))
				return arg;
			if (arg is NSObject)
				arg = ((NSObject) arg).Handle;
			IntPtr h = arg is IntPtr ? (IntPtr) arg : IntPtr.Zero;
			if (type == typeof (IntPtr))
				return arg is IntPtr ? h : new IntPtr (Convert.ToInt64 (arg));
			if (type == typeof (string))
				return NSString.FromHandle (h);
			if (typeof (NSObject).IsAssignableFrom (type))
				return Runtime.GetNSObject (h, type);
			if (type.IsEnum)
				return Enum.ToObject (type, arg is IntPtr ? h.ToInt64 () : Convert.ToInt64 (arg));
			if (type.IsPrimitive)
				return Convert.ChangeType (arg is IntPtr ? h.ToInt64 () : arg ?? 0, type);
			return arg is IntPtr ? NativeOf (h) : arg;
		}

		static object ToObjC (object value)
		{
			if (value == null)
				return null;
			if (value is NSObject)
				return ((NSObject) value).Handle;
			if (value is string)
				return new NSString ((string) value).Handle;
			if (value is Enum)
				return Convert.ChangeType (value, Enum.GetUnderlyingType (value.GetType ()));
			if (value.GetType ().IsPrimitive)
				return value;
			return HandleOf (value);
		}

		static T Result<T> (object value)
		{
			if (typeof (T) == typeof (IntPtr))
				return (T) (object) (value == null ? IntPtr.Zero : value is IntPtr ? (IntPtr) value : new IntPtr (Convert.ToInt64 (value)));
			if (value == null)
				return default (T);
			return (T) Convert.ChangeType (value is IntPtr ? (object) ((IntPtr) value).ToInt64 () : value, typeof (T));
		}
	}
}
