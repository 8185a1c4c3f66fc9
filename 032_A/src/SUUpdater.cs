/*
 * Wraps a native Objective-C updater class so managed code can read and change its settings and
 * start update checks. Each bound method and property accessor sends one Objective-C message,
 * using selector handles and a class handle looked up once when the type is initialized. Instance
 * members choose between a direct send and a send to the superclass through IsDirectBinding, which
 * the constructors set from the assembly defining the runtime type. Accessors that carry object
 * values also cache the managed wrapper in a field, and Dispose drops those fields once the native
 * handle is gone.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

#pragma warning disable 1591

namespace A
{
	/// <summary>
	/// The second argument marks this as a wrapper over an existing native class, so the runtime
	/// binds to that class instead of registering a new one.
	/// </summary>
	[Register ("SUUpdater", true)]
	public class SUUpdater : NSObject
	{
		/// <summary>
		/// Each handle is resolved once here and reused by every call; a trailing colon in a
		/// selector name means the message takes one argument.
		/// </summary>
		static readonly IntPtr selAutomaticallyChecksForUpdatesHandle = Selector.GetHandle ("automaticallyChecksForUpdates");
		static readonly IntPtr selAutomaticallyDownloadsUpdatesHandle = Selector.GetHandle ("automaticallyDownloadsUpdates");
		static readonly IntPtr selCheckForUpdateInformationHandle = Selector.GetHandle ("checkForUpdateInformation");
		static readonly IntPtr selCheckForUpdates_Handle = Selector.GetHandle ("checkForUpdates:");
		static readonly IntPtr selCheckForUpdatesInBackgroundHandle = Selector.GetHandle ("checkForUpdatesInBackground");
		static readonly IntPtr selDelegateHandle = Selector.GetHandle ("delegate");
		static readonly IntPtr selEmailHandle = Selector.GetHandle ("email");
		static readonly IntPtr selFeedURLHandle = Selector.GetHandle ("feedURL");
		static readonly IntPtr selHostBundleHandle = Selector.GetHandle ("hostBundle");
		static readonly IntPtr selLastUpdateCheckDateHandle = Selector.GetHandle ("lastUpdateCheckDate");
		static readonly IntPtr selResetUpdateCycleHandle = Selector.GetHandle ("resetUpdateCycle");
		static readonly IntPtr selSendsSystemProfileHandle = Selector.GetHandle ("sendsSystemProfile");
		static readonly IntPtr selSetAutomaticallyChecksForUpdates_Handle = Selector.GetHandle ("setAutomaticallyChecksForUpdates:");
		static readonly IntPtr selSetAutomaticallyDownloadsUpdates_Handle = Selector.GetHandle ("setAutomaticallyDownloadsUpdates:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetEmail_Handle = Selector.GetHandle ("setEmail:");
		static readonly IntPtr selSetFeedURL_Handle = Selector.GetHandle ("setFeedURL:");
		static readonly IntPtr selSetSendsSystemProfile_Handle = Selector.GetHandle ("setSendsSystemProfile:");
		static readonly IntPtr selSetUpdateCheckInterval_Handle = Selector.GetHandle ("setUpdateCheckInterval:");
		static readonly IntPtr selSharedUpdaterHandle = Selector.GetHandle ("sharedUpdater");
		static readonly IntPtr selUpdateCBSUrlHandle = Selector.GetHandle ("updateCBSUrl");
		static readonly IntPtr selUpdateCheckIntervalHandle = Selector.GetHandle ("updateCheckInterval");
		static readonly IntPtr selUpdateInProgressHandle = Selector.GetHandle ("updateInProgress");
		static readonly IntPtr selUpdaterForBundle_Handle = Selector.GetHandle ("updaterForBundle:");
		
		/// <summary>
		/// Native class object, used as the receiver of the two class-level messages in
		/// SharedUpdater and UpdaterForBundle, and returned by ClassHandle.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("SUUpdater");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		/// <summary>
		/// Last wrapper returned or stored by Delegate; holding it keeps that managed object
		/// reachable for as long as this updater is, until Dispose clears it.
		/// </summary>
		object delegateRef;
		object feedUrlRef;
		object hostBundleRef;
		object lastUpdateCheckDateRef;
		/// <summary>
		/// Static, so the shared updater wrapper stays reachable for the life of the process;
		/// nothing in this class ever clears it.
		/// </summary>
		static object sharedUpdaterRef;

		[Export ("init")]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUUpdater () : base (NSObjectFlag.Empty)
		{
			// False only when the runtime type is a subclass declared in another assembly; then
			// messages go to the superclass implementation so that a managed override of the same
			// selector is not dispatched back to itself.
			IsDirectBinding = GetType ().Assembly == typeof (SUUpdater).Assembly;
			// init may hand back a different object than the one it was sent to, so the returned
			// pointer is what InitializeHandle records as this wrapper's handle.
			if (IsDirectBinding)
				InitializeHandle (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			else
				InitializeHandle (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
		}

		[Export ("initWithCoder:")]
		[EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
		public SUUpdater (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("You must implement initWithCoder:");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUUpdater (NSObjectFlag t) : base (t)
		{
			// Unlike the parameterless constructor, no init message is sent here; only the
			// dispatch mode is set.
			IsDirectBinding = GetType ().Assembly == typeof (SUUpdater).Assembly;
		}
		
		/// <summary>
		/// Wraps a native object that already exists, again without sending init; the runtime takes
		/// this path when it meets a handle it has no wrapper for, as in UpdaterForBundle and
		/// SharedUpdater.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUUpdater (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == typeof (SUUpdater).Assembly;
		}

		[Export ("checkForUpdateInformation")]
		public virtual void CheckForUpdateInformation ()
		{
			// Same dispatch choice as in every instance member: Handle for a direct binding,
			// SuperHandle for a subclass from another assembly.
			if (IsDirectBinding) {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend (this.Handle, selCheckForUpdateInformationHandle);
			} else {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCheckForUpdateInformationHandle);
			}
		}

		[Export ("checkForUpdates:")]
		public virtual void CheckForUpdates (NSObject sender)
		{
			// A null sender is rejected before any message is sent, because sender.Handle is
			// passed as the argument.
			if ((object)sender == null) {
				throw new ArgumentNullException ("sender");
			}
			if (IsDirectBinding) {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_IntPtr (this.Handle, selCheckForUpdates_Handle, sender.Handle);
			} else {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selCheckForUpdates_Handle, sender.Handle);
			}
		}

		[Export ("checkForUpdatesInBackground")]
		public virtual void CheckForUpdatesInBackground ()
		{
			if (IsDirectBinding) {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend (this.Handle, selCheckForUpdatesInBackgroundHandle);
			} else {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCheckForUpdatesInBackgroundHandle);
			}
		}

		[Export ("resetUpdateCycle")]
		public virtual void ResetUpdateCycle ()
		{
			if (IsDirectBinding) {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend (this.Handle, selResetUpdateCycleHandle);
			} else {
				global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper (this.SuperHandle, selResetUpdateCycleHandle);
			}
		}

		[Export ("updaterForBundle:")]
		public static SUUpdater UpdaterForBundle (NSBundle aBundle)
		{
			if ((object)aBundle == null) {
				throw new ArgumentNullException ("aBundle");
			}
			// Sent to the class object rather than an instance, so there is no IsDirectBinding
			// branch; GetNSObject reuses an existing wrapper for the returned pointer or creates
			// one through the IntPtr constructor, and a zero pointer comes back as null.
			return	global::MonoMac.ObjCRuntime.Runtime.GetNSObject<SUUpdater> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selUpdaterForBundle_Handle, aBundle.Handle));
		}

		/// <summary>
		/// Getter and setter map to separate selectors, the setter being set plus the capitalized
		/// getter name and a trailing colon; the value crosses as a native boolean.
		/// </summary>
		public virtual bool AutomaticallyChecksForUpdates {
			[Export ("automaticallyChecksForUpdates")]
			get {
				if (IsDirectBinding) {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSend (this.Handle, selAutomaticallyChecksForUpdatesHandle);
				} else {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAutomaticallyChecksForUpdatesHandle);
				}
			}
			[Export ("setAutomaticallyChecksForUpdates:")]
			set {
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_bool (this.Handle, selSetAutomaticallyChecksForUpdates_Handle, value);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAutomaticallyChecksForUpdates_Handle, value);
				}
			}
		}

		public virtual bool AutomaticallyDownloadsUpdates {
			[Export ("automaticallyDownloadsUpdates")]
			get {
				if (IsDirectBinding) {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSend (this.Handle, selAutomaticallyDownloadsUpdatesHandle);
				} else {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAutomaticallyDownloadsUpdatesHandle);
				}
			}
			[Export ("setAutomaticallyDownloadsUpdates:")]
			set {
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_bool (this.Handle, selSetAutomaticallyDownloadsUpdates_Handle, value);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAutomaticallyDownloadsUpdates_Handle, value);
				}
			}
		}

		public virtual NSObject Delegate {
			[Export ("delegate")]
			get {
				NSObject ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, selDelegateHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDelegateHandle));
				}
				// The wrapper read back is cached too, so a delegate set from native code stays
				// reachable once managed code has read it.
				delegateRef = ret;
				return ret;
			}
			[Export ("setDelegate:")]
			set {
				// Null is refused, so this property cannot clear the delegate; the check also runs
				// before value.Handle would be read.
				if ((object)value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
				}
				// Stored only after the message is sent, so if the send throws the previous
				// reference is kept.
				delegateRef = value;
			}
		}

		public virtual string Email {
			[Export ("email")]
			get {
				if (IsDirectBinding) {
					// FromHandle turns the returned native string into a managed string, giving
					// null for a zero pointer.
					return NSString.FromHandle (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, selEmailHandle));
				} else {
					return NSString.FromHandle (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selEmailHandle));
				}
			}
			[Export ("setEmail:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				// Converts the managed string into a newly created native string handle for the
				// setter to receive.
				var arg0 = NSString.CreateNative (value);
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetEmail_Handle, arg0);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetEmail_Handle, arg0);
				}
				// Balances the CreateNative call once the native setter has returned.
				NSString.ReleaseNative (arg0);
			}
		}

		public virtual NSUrl FeedURL {
			[Export ("feedURL")]
			get {
				NSUrl ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSUrl> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, selFeedURLHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSUrl> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFeedURLHandle));
				}
				// Like delegateRef, keeps the last URL wrapper read or written reachable until
				// Dispose.
				feedUrlRef = ret;
				return ret;
			}
			[Export ("setFeedURL:")]
			set {
				if ((object)value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFeedURL_Handle, value.Handle);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFeedURL_Handle, value.Handle);
				}
				feedUrlRef = value;
			}
		}

		public virtual NSBundle HostBundle {
			[Export ("hostBundle")]
			get {
				NSBundle ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSBundle> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, selHostBundleHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSBundle> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selHostBundleHandle));
				}
				// Read-only property, but the returned bundle wrapper is still cached so it lives
				// as long as this updater.
				hostBundleRef = ret;
				return ret;
			}
		}

		public virtual NSDate LastUpdateCheckDate {
			[Export ("lastUpdateCheckDate")]
			get {
				NSDate ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSDate> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, selLastUpdateCheckDateHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSDate> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLastUpdateCheckDateHandle));
				}
				// Same caching for the date wrapper; each read replaces the previous one.
				lastUpdateCheckDateRef = ret;
				return ret;
			}
		}

		public virtual bool SendsSystemProfile {
			[Export ("sendsSystemProfile")]
			get {
				if (IsDirectBinding) {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSend (this.Handle, selSendsSystemProfileHandle);
				} else {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selSendsSystemProfileHandle);
				}
			}
			[Export ("setSendsSystemProfile:")]
			set {
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_bool (this.Handle, selSetSendsSystemProfile_Handle, value);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetSendsSystemProfile_Handle, value);
				}
			}
		}

		public static SUUpdater SharedUpdater {
			[Export ("sharedUpdater")]
			get {
				SUUpdater ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<SUUpdater> (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (class_ptr, selSharedUpdaterHandle));
				// Every read overwrites the static field, so only the most recent shared wrapper
				// is held.
				sharedUpdaterRef = ret;
				return ret;
			}
		}

		public virtual string UpdateCBSUrl {
			[Export ("updateCBSUrl")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend (this.Handle, selUpdateCBSUrlHandle));
				} else {
					return NSString.FromHandle (global::MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUpdateCBSUrlHandle));
				}
			}
		}

		/// <summary>
		/// The value crosses as a native double in both directions, the getter using the
		/// double-returning send variant.
		/// </summary>
		public virtual double UpdateCheckInterval {
			[Export ("updateCheckInterval")]
			get {
				if (IsDirectBinding) {
					return global::MonoMac.ObjCRuntime.Messaging.double_objc_msgSend (this.Handle, selUpdateCheckIntervalHandle);
				} else {
					return global::MonoMac.ObjCRuntime.Messaging.double_objc_msgSendSuper (this.SuperHandle, selUpdateCheckIntervalHandle);
				}
			}
			[Export ("setUpdateCheckInterval:")]
			set {
				if (IsDirectBinding) {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSend_double (this.Handle, selSetUpdateCheckInterval_Handle, value);
				} else {
					global::MonoMac.ObjCRuntime.Messaging.void_objc_msgSendSuper_double (this.SuperHandle, selSetUpdateCheckInterval_Handle, value);
				}
			}
		}

		/// <summary>
		/// Read-only; no setter selector exists for this flag.
		/// </summary>
		public virtual bool UpdateInProgress {
			[Export ("updateInProgress")]
			get {
				if (IsDirectBinding) {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSend (this.Handle, selUpdateInProgressHandle);
				} else {
					return global::MonoMac.ObjCRuntime.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selUpdateInProgressHandle);
				}
			}
		}
		
		protected override void Dispose (bool disposing)
		{
			// The base class handles the native object first; the cached wrappers are dropped only
			// when that left Handle at zero.
			base.Dispose (disposing);
			// Example: after a completed dispose Handle is IntPtr.Zero, so all four instance
			// references become null and those wrappers can be collected, while the static
			// sharedUpdaterRef is left as it was.
			if (Handle == IntPtr.Zero) {
				delegateRef = null;
				feedUrlRef = null;
				hostBundleRef = null;
				lastUpdateCheckDateRef = null;
			}
		}
	}
}
