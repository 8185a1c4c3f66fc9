/*
 * Exposes a data-collection delegate to Objective-C as a registered model class. Its constructors
 * create or wrap the native object. Its three exported selectors must be overridden by a subclass,
 * since each base body throws.
 */
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using System.CodeDom.Compiler;
using System.ComponentModel;
using MonoMac.AppKit;
using System;
using Messaging = Transface_Main.Messaging;


namespace MobileTrans.UI
{
	[Register ("TransfaceDataCollectDelegate", true)]
	[Model]
	public class TransfaceDataCollectDelegate : NSObject
	{
		#region Constructors

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransfaceDataCollectDelegate () : base(NSObjectFlag.Empty)
		{
			// IsDirectBinding is true only when the runtime type is in the same assembly as
			// Messaging, which means this class itself rather than a subclass declared elsewhere.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// The exact class sends init straight to its own handle.
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			} else {
				// A subclass from another assembly sends init to the superclass instead, so the
				// native side builds the registered base object.
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public TransfaceDataCollectDelegate (NSCoder coder) : base(NSObjectFlag.Empty)
		{
			// Decoding from an archive is unsupported, so every initWithCoder: call fails.
			throw new System.InvalidOperationException ("Type does not conform to NSCoding");
		}

		/// <summary>
		/// Lets derived constructors skip init and set up the handle themselves.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDataCollectDelegate (NSObjectFlag t) : base(t)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}
		
		/// <summary>
		/// Wraps an existing native object, and no init message is sent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDataCollectDelegate (IntPtr handle) : base(handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Native callers reach these methods through their selectors. Overrides must not call
		/// base.
		/// </summary>
		[Export ("buyOrderFrontPlace")]
		public virtual FunctionOrderFrontPlace BuyOrderFrontPlace ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("collect:key:type:")]
		public virtual void CollectData (string target, string key, DataCollectType type)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("registerOrderFrontPlace")]
		public virtual FunctionOrderFrontPlace RegisterOrderFrontPlace ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		#endregion
	}
}
