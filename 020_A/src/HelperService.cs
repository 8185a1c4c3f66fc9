/*
 * Binds the native WSHPHelper class to managed methods and properties, one exported selector per
 * member. Most members follow one sequence: reject null string arguments, convert strings with
 * NSString.CreateNative, pass Handle or SuperHandle (chosen by IsDirectBinding) with a selector
 * handle resolved once in a static field, then release the native strings. Share gets an instance
 * from the class handle rather than from an object. RegCheckDelegate, RegSuiteInfo and
 * UnRegSuiteInfo keep their last managed objects in fields, and Dispose later replaces those
 * fields.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace A
{
	/// <summary>
	/// The true argument registers this type as a wrapper around an existing Objective-C class
	/// named WSHPHelper rather than exporting a new class.
	/// </summary>
	[Register("WSHPHelper", true)]
	public class HelperService : NSObject
	{
		private const string selAutoCreatedIncreaseDataCollectKey = "autoCreatedIncreaseDataCollect:key:";
		private const string selCommIncreaseDataCollectKey = "commIncreaseDataCollect:key:";
		private const string selCustomStringDataCollectValue = "customStringDataCollect:value:";
		private const string selDirectUploadData = "directUploadData";
		private const string selIsTestEnvironment = "isTestEnvironment";
		private const string selLocalRegisterEmail = "localRegisterEmail:";
		private const string selNetErrorPagePath = "netErrorPagePath";
		private const string selProductCollectStatus = "productCollectStatus";
		private const string selRegCheck = "RegCheck:version:email:langID:checkType:";
		private const string selRegSuiteInfo = "regSuiteInfo";
		private const string selSetDataCollectPID = "setDataCollectPID:";
		private const string selSetIsTestEnvionment = "setIsTestEnvionment:";
		private const string selSetProductCollectStatus = "setProductCollectStatus:";
		private const string selSetRegCheckDelegate = "setRegCheckDelegate:";
		private const string selSetTipsEnable = "setTipsEnable:";
		private const string selShare = "share";
		private const string selStartHelper = "startHelper";
		private const string selStopHelper = "stopHelper";
		private const string selUnRegSuiteInfo = "unRegSuiteInfo";

		/// <summary>
		/// Set by RegCheckDelegate, which sends only the delegate's handle to native code, so this
		/// field is the reference this object holds to the managed delegate.
		/// </summary>
		private object regCheckDelegate;
		/// <summary>
		/// Overwritten on every read of RegSuiteInfo and UnRegSuiteInfo respectively, so each holds
		/// only the most recent wrapper.
		/// </summary>
		private object regSuiteInfo;
		private object unRegSuiteInfo;

		/// <summary>
		/// Selector handles are looked up once during type initialization, so calls reuse them
		/// instead of resolving the selector text each time.
		/// </summary>
		private static readonly IntPtr selAutoCreatedIncreaseDataCollectKeyHandle = Selector.GetHandle ("autoCreatedIncreaseDataCollect:key:");
		private static readonly IntPtr selCommIncreaseDataCollectKeyHandle = Selector.GetHandle ("commIncreaseDataCollect:key:");
		private static readonly IntPtr selCustomStringDataCollectValueHandle = Selector.GetHandle ("customStringDataCollect:value:");
		private static readonly IntPtr selDirectUploadDataHandle = Selector.GetHandle ("directUploadData");
		private static readonly IntPtr selIsTestEnvironmentHandle = Selector.GetHandle ("isTestEnvironment");
		private static readonly IntPtr selLocalRegisterEmailHandle = Selector.GetHandle ("localRegisterEmail:");
		private static readonly IntPtr selNetErrorPagePathHandle = Selector.GetHandle ("netErrorPagePath");
		private static readonly IntPtr selProductCollectStatusHandle = Selector.GetHandle ("productCollectStatus");
		private static readonly IntPtr selRegCheckHandle = Selector.GetHandle ("RegCheck:version:email:langID:checkType:");
		private static readonly IntPtr selRegSuiteInfoHandle = Selector.GetHandle ("regSuiteInfo");
		private static readonly IntPtr selSetDataCollectPIDHandle = Selector.GetHandle ("setDataCollectPID:");
		private static readonly IntPtr selSetIsTestEnvionmentHandle = Selector.GetHandle ("setIsTestEnvionment:");
		private static readonly IntPtr selSetProductCollectStatusHandle = Selector.GetHandle ("setProductCollectStatus:");
		private static readonly IntPtr selSetRegCheckDelegateHandle = Selector.GetHandle ("setRegCheckDelegate:");
		private static readonly IntPtr selSetTipsEnableHandle = Selector.GetHandle ("setTipsEnable:");
		private static readonly IntPtr selShareHandle = Selector.GetHandle ("share");
		private static readonly IntPtr selStartHelperHandle = Selector.GetHandle ("startHelper");
		private static readonly IntPtr selStopHelperHandle = Selector.GetHandle ("stopHelper");
		private static readonly IntPtr selUnRegSuiteInfoHandle = Selector.GetHandle ("unRegSuiteInfo");
		/// <summary>
		/// Returned by ClassHandle and passed as the receiver for the static share selector.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("WSHPHelper");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		/// <summary>
		/// The NSObjectFlag.Empty base call leaves init to this body, which passes Handle or
		/// SuperHandle with the init selector and registers the result with InitializeHandle.
		/// IsDirectBinding is assigned first because the branch reads it.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public HelperService () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
			if (IsDirectBinding) {
				InitializeHandle (TIE.I(this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (TIE.Z(this.SuperHandle, Selector.Init), "init");
			}
		}

		/// <summary>
		/// Always throws InvalidOperationException, so instances can't be restored from an NSCoder
		/// archive.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public HelperService (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("This constructor is not supported");
		}

		/// <summary>
		/// Passes the flag to NSObject and sets only IsDirectBinding; no init selector is used
		/// here.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public HelperService (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
		}

		/// <summary>
		/// Wraps an existing native object; Runtime.GetNSObject in Share, RegSuiteInfo and
		/// UnRegSuiteInfo relies on this constructor when a handle has no managed object yet.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public HelperService (IntPtr handle) : base (handle)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
		}

		/// <summary>
		/// Both strings must be non-null; their native copies are released only after the call
		/// returns, since freeing them earlier would release strings the call still reads.
		/// </summary>
		[Export ("autoCreatedIncreaseDataCollect:key:")]
		virtual public void AutoCreatedIncreaseDataCollect(string name, string key)
		{
			if (name == null)
				throw new ArgumentNullException ("name");
			if (key == null)
				throw new ArgumentNullException ("key");
			var nsname = NSString.CreateNative (name);
			var nskey = NSString.CreateNative (key);
			// When IsDirectBinding is false, SuperHandle, NSObject's handle for the superclass
			// form, is passed instead of Handle.
			if (IsDirectBinding) {
				TIE.AB (this.Handle, selAutoCreatedIncreaseDataCollectKeyHandle, nsname, nskey);
			} else {
				TIE.BB (this.SuperHandle, selAutoCreatedIncreaseDataCollectKeyHandle, nsname, nskey);
			}
			NSString.ReleaseNative (nsname);
			NSString.ReleaseNative (nskey);
		}

		[Export ("commIncreaseDataCollect:key:")]
		virtual public void CommIncreaseDataCollect(string name, string key)
		{
			if (name == null)
				throw new ArgumentNullException ("name");
			if (key == null)
				throw new ArgumentNullException ("key");
			var nsname = NSString.CreateNative (name);
			var nskey = NSString.CreateNative (key);
			if (IsDirectBinding) {
				TIE.AB (this.Handle, selCommIncreaseDataCollectKeyHandle, nsname, nskey);
			} else {
				TIE.BB (this.SuperHandle, selCommIncreaseDataCollectKeyHandle, nsname, nskey);
			}
			NSString.ReleaseNative (nsname);
			NSString.ReleaseNative (nskey);
		}

		/// <summary>
		/// Unlike the other two-string methods, the second argument is checked as value, but
		/// conversion, dispatch and release keep the same order.
		/// </summary>
		[Export ("customStringDataCollect:value:")]
		virtual public void CustomStringDataCollect(string name, string value)
		{
			if (name == null)
				throw new ArgumentNullException ("name");
			if (value == null)
				throw new ArgumentNullException ("value");
			var nsname = NSString.CreateNative (name);
			var nsvalue = NSString.CreateNative (value);
			if (IsDirectBinding) {
				TIE.AB (this.Handle, selCustomStringDataCollectValueHandle, nsname, nsvalue);
			} else {
				TIE.BB (this.SuperHandle, selCustomStringDataCollectValueHandle, nsname, nsvalue);
			}
			NSString.ReleaseNative (nsname);
			NSString.ReleaseNative (nsvalue);
		}

		/// <summary>
		/// Takes no arguments and returns nothing; StartHelper and StopHelper use the same
		/// no-argument path.
		/// </summary>
		[Export ("directUploadData")]
		virtual public void DirectUploadData()
		{
			if (IsDirectBinding) {
				TIE.av (this.Handle, selDirectUploadDataHandle);
			} else {
				TIE.ay (this.SuperHandle, selDirectUploadDataHandle);
			}
		}

		/// <summary>
		/// A null email throws before any native string exists, so that path has nothing to
		/// release.
		/// </summary>
		[Export ("localRegisterEmail:")]
		virtual public void LocalRegisterEmail(string email)
		{
			if (email == null)
				throw new ArgumentNullException ("email");
			var nsemail = NSString.CreateNative (email);
			if (IsDirectBinding) {
				TIE.az (this.Handle, selLocalRegisterEmailHandle, nsemail);
			} else {
				TIE.ba (this.SuperHandle, selLocalRegisterEmailHandle, nsemail);
			}
			NSString.ReleaseNative (nsemail);
		}

		/// <summary>
		/// All four strings are checked before any is converted, and checkType is passed as its int
		/// value. For example, a null langID throws after product, version and email have passed
		/// their checks but before any of the four native strings is created.
		/// </summary>
		[Export ("RegCheck:version:email:langID:checkType:")]
		virtual public bool RegCheck(string product, string version, string email, string langID, YIE checkType)
		{
			if (product == null)
				throw new ArgumentNullException ("product");
			if (version == null)
				throw new ArgumentNullException ("version");
			if (email == null)
				throw new ArgumentNullException ("email");
			if (langID == null)
				throw new ArgumentNullException ("langID");
			var nsproduct = NSString.CreateNative (product);
			var nsversion = NSString.CreateNative (version);
			var nsemail = NSString.CreateNative (email);
			var nslangID = NSString.CreateNative (langID);
			bool ret;
			if (IsDirectBinding) {
				ret = TIE.I (this.Handle, selRegCheckHandle, nsproduct, nsversion, nsemail, nslangID, (int) checkType);
			} else {
				ret = TIE.Z (this.SuperHandle, selRegCheckHandle, nsproduct, nsversion, nsemail, nslangID, (int) checkType);
			}
			// Released only after ret is captured from the call that reads them.
			NSString.ReleaseNative (nsproduct);
			NSString.ReleaseNative (nsversion);
			NSString.ReleaseNative (nsemail);
			NSString.ReleaseNative (nslangID);
			return ret;
		}

		/// <summary>
		/// Passes class_ptr instead of an instance handle, then wraps the result with
		/// Runtime.GetNSObject, which reuses an existing wrapper for that handle or creates one,
		/// and returns null for a zero handle.
		/// </summary>
		[Export("share")]
		static public HelperService Share()
		{
			return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<HelperService>(TIE.I(class_ptr, selShareHandle));
		}

		[Export ("startHelper")]
		virtual public void StartHelper()
		{
			if (IsDirectBinding) {
				TIE.av (this.Handle, selStartHelperHandle);
			} else {
				TIE.ay (this.SuperHandle, selStartHelperHandle);
			}
		}

		[Export ("stopHelper")]
		virtual public void StopHelper()
		{
			if (IsDirectBinding) {
				TIE.av (this.Handle, selStopHelperHandle);
			} else {
				TIE.ay (this.SuperHandle, selStopHelperHandle);
			}
		}

		/// <summary>
		/// Write-only, with no getter; null throws before conversion.
		/// </summary>
		public virtual string DataCollectPID {
			[Export ("setDataCollectPID:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					TIE.az (this.Handle, selSetDataCollectPIDHandle, nsvalue);
				} else {
					TIE.ba (this.SuperHandle, selSetDataCollectPIDHandle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Write-only; reading goes through the separate IsTestEnvironment property and its
		/// isTestEnvironment selector.
		/// </summary>
		public virtual bool IsTestEnvionment {
			[Export ("setIsTestEnvionment:")]
			set {
				if (IsDirectBinding) {
					TIE.I (this.Handle, selSetIsTestEnvionmentHandle, value);
				} else {
					TIE.Z (this.SuperHandle, selSetIsTestEnvionmentHandle, value);
				}
			}
		}

		public virtual bool IsTestEnvironment {
			[Export ("isTestEnvironment")]
			get {
				if (IsDirectBinding) {
					return TIE.au (this.Handle, selIsTestEnvironmentHandle);
				} else {
					return TIE.ax (this.SuperHandle, selIsTestEnvironmentHandle);
				}
			}
		}

		/// <summary>
		/// NSString.FromHandle turns the returned native string into a managed string, giving null
		/// for a zero handle.
		/// </summary>
		public virtual string NetErrorPagePath {
			[Export ("netErrorPagePath")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (TIE.I(this.Handle, selNetErrorPagePathHandle));
				} else {
					return NSString.FromHandle (TIE.Z (this.SuperHandle, selNetErrorPagePathHandle));
				}
			}
		}

		public virtual bool ProductCollectStatus {
			[Export ("productCollectStatus")]
			get {
				if (IsDirectBinding) {
					return TIE.au (this.Handle, selProductCollectStatusHandle);
				} else {
					return TIE.ax (this.SuperHandle, selProductCollectStatusHandle);
				}
			}
			[Export ("setProductCollectStatus:")]
			set {
				if (IsDirectBinding) {
					TIE.I (this.Handle, selSetProductCollectStatusHandle, value);
				} else {
					TIE.Z (this.SuperHandle, selSetProductCollectStatusHandle, value);
				}
			}
		}

		/// <summary>
		/// Write-only and non-null. Only value.Handle is passed to native code, and
		/// regCheckDelegate is assigned after that call, so a throwing call leaves the previous
		/// reference in place.
		/// </summary>
		public virtual RegCheckerDelegate RegCheckDelegate {
			[Export ("setRegCheckDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					TIE.az (this.Handle, selSetRegCheckDelegateHandle, value.Handle);
				} else {
					TIE.ba (this.SuperHandle, selSetRegCheckDelegateHandle, value.Handle);
				}
				this.regCheckDelegate = value;
			}
		}

		/// <summary>
		/// Each read queries again rather than reusing regSuiteInfo, wraps the handle with
		/// Runtime.GetNSObject, and caches the result, which is null for a zero handle.
		/// </summary>
		public virtual SuiteInfo RegSuiteInfo {
			[Export ("regSuiteInfo")]
			get {
				global::A.SuiteInfo ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<global::A.SuiteInfo>(TIE.I(this.Handle, selRegSuiteInfoHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<global::A.SuiteInfo>(TIE.Z (this.SuperHandle, selRegSuiteInfoHandle));
				}
				this.regSuiteInfo = ret;
				return ret;
			}
		}

		public virtual bool TipsEnable {
			[Export ("setTipsEnable:")]
			set {
				if (IsDirectBinding) {
					TIE.I (this.Handle, selSetTipsEnableHandle, value);
				} else {
					TIE.Z (this.SuperHandle, selSetTipsEnableHandle, value);
				}
			}
		}

		/// <summary>
		/// Same as RegSuiteInfo, but uses the unRegSuiteInfo selector and caches into
		/// unRegSuiteInfo.
		/// </summary>
		public virtual SuiteInfo UnRegSuiteInfo {
			[Export ("unRegSuiteInfo")]
			get {
				global::A.SuiteInfo ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<global::A.SuiteInfo>(TIE.I(this.Handle, selUnRegSuiteInfoHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<global::A.SuiteInfo>(TIE.Z (this.SuperHandle, selUnRegSuiteInfoHandle));
				}
				this.unRegSuiteInfo = ret;
				return ret;
			}
		}

		/// <summary>
		/// Base disposal runs first, so the Handle test sees the handle as base disposal left it;
		/// when DJE.I holds, all three cached references are replaced with EJE.I.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			if (DJE.I(this.Handle, IntPtr.Zero)) {
				this.regCheckDelegate = EJE.I;
				this.regSuiteInfo = EJE.I;
				this.unRegSuiteInfo = EJE.I;
			}
		}
	}
}
