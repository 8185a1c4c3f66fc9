using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Transface
{
	// @interface TunesUtils : NSObject
	[BaseType (typeof(NSObject), Name = "TunesUtils")]
	interface TunesUtils
	{
		// +(void)closeiTunesAutoSync;
		[Static]
		[Export ("closeiTunesAutoSync")]
		void CloseiTunesAutoSync ();

		// +(BOOL)isiTunesAutoSyncOpened;
		[Static]
		[Export ("isiTunesAutoSyncOpened")]
		bool IsiTunesAutoSyncOpened ();

		// +(void)openiTunesAutoSync;
		[Static]
		[Export ("openiTunesAutoSync")]
		void OpeniTunesAutoSync ();
	}
}
