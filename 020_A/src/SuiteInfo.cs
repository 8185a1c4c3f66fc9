/*
 * Wraps the native WSHPSuiteInfo class, the type HelperService returns from RegSuiteInfo and
 * UnRegSuiteInfo, as read-only Height, Width and URL properties. Instances can also be built
 * directly from a date string and two ints through initWithDate:width:height:. Each getter and
 * both init constructors pass Handle or SuperHandle according to IsDirectBinding, and selector
 * handles are resolved once in static fields.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace A
{
	[Register("WSHPSuiteInfo", true)]
	public class SuiteInfo : NSObject
	{
		private const string selHeight = "height";
		private const string selInitWithDateWidthHeight = "initWithDate:width:height:";
		private const string selURL = "URL";
		private const string selWidth = "width";

		private static readonly IntPtr selHeightHandle = Selector.GetHandle ("height");
		private static readonly IntPtr selInitWithDateWidthHeightHandle = Selector.GetHandle ("initWithDate:width:height:");
		private static readonly IntPtr selURLHandle = Selector.GetHandle ("URL");
		private static readonly IntPtr selWidthHandle = Selector.GetHandle ("width");


		static readonly IntPtr class_ptr = Class.GetHandle ("WSHPSuiteInfo");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public SuiteInfo () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
			if (IsDirectBinding) {
				InitializeHandle (TIE.I(this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (TIE.Z(this.SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public SuiteInfo (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("This constructor is not supported");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SuiteInfo (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SuiteInfo (IntPtr handle) : base (handle)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
		}

		/// <summary>
		/// A null date throws before anything is allocated. IsDirectBinding is assigned after the
		/// string conversion but before the branch that reads it. The native date string is
		/// released only after the init call returns and InitializeHandle has registered the
		/// handle.
		/// </summary>
		[Export ("initWithDate:width:height:")]
		public SuiteInfo (string date, int width, int height) : base (NSObjectFlag.Empty)
		{
			if (date == null)
				throw new ArgumentNullException ("date");
			var nsdate = NSString.CreateNative (date);
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
			if (IsDirectBinding) {
				InitializeHandle (TIE.AB (this.Handle, selInitWithDateWidthHeightHandle, nsdate, width, height), "initWithDate:width:height:");
			} else {
				InitializeHandle (TIE.BB (this.SuperHandle, selInitWithDateWidthHeightHandle, nsdate, width, height), "initWithDate:width:height:");
			}
			NSString.ReleaseNative (nsdate);
		}

		/// <summary>
		/// Height and Width are read as int through their own selectors, and there are no setters.
		/// </summary>
		public virtual int Height {
			[Export ("height")]
			get {
				if (IsDirectBinding) {
					return TIE.at (this.Handle, selHeightHandle);
				} else {
					return TIE.aw (this.SuperHandle, selHeightHandle);
				}
			}
		}

		/// <summary>
		/// NSString.FromHandle turns the returned native string into a managed one, giving null for
		/// a zero handle.
		/// </summary>
		public virtual string URL {
			[Export ("URL")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (TIE.I(this.Handle, selURLHandle));
				} else {
					return NSString.FromHandle (TIE.Z (this.SuperHandle, selURLHandle));
				}
			}
		}

		public virtual int Width {
			[Export ("width")]
			get {
				if (IsDirectBinding) {
					return TIE.at (this.Handle, selWidthHandle);
				} else {
					return TIE.aw (this.SuperHandle, selWidthHandle);
				}
			}
		}
	}
}
