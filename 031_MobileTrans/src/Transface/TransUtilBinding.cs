using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Transface
{
	// @interface TransUtils : NSObject
	[BaseType (typeof(NSObject), Name = "TransUtils")]
	interface TransUtils
	{
		// +(NSString *)addingPercentEncoding:(NSString *)string;
		[Static]
		[Export ("addingPercentEncoding:")]
		string AddingPercentEncoding ([NullAllowed] string string_);

		// +(BOOL)autoSaveUpdateReserve;
		[Static]
		[Export ("autoSaveUpdateReserve")]
		bool AutoSaveUpdateReserve ();

		// +(NSInteger)osVersionBugFix;
		[Static]
		[Export ("osVersionBugFix")]
		int OsVersionBugFix ();

		// +(NSInteger)osVersionMajor;
		[Static]
		[Export ("osVersionMajor")]
		int OsVersionMajor ();

		// +(NSInteger)osVersionMinor;
		[Static]
		[Export ("osVersionMinor")]
		int OsVersionMinor ();

		// +(NSString *)removingPercentEncoding:(NSString *)string;
		[Static]
		[Export ("removingPercentEncoding:")]
		string RemovingPercentEncoding ([NullAllowed] string string_);

		// +(void)runOneInstance;
		[Static]
		[Export ("runOneInstance")]
		void RunOneInstance ();

		// +(void)warnRegistration:(NSString *)productFullName exitApplication:(BOOL)isExit;
		[Static]
		[Export ("warnRegistration:exitApplication:")]
		void WarnRegistration (string productFullName, bool isExit);
	}
}
