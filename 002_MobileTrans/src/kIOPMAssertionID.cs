/*
 * Names only zero, so default(kIOPMAssertionID) equals kIOPMNullAssertionID; any other ID needs a
 * cast.
 */
namespace MobileTrans
{
	enum kIOPMAssertionID {
		kIOPMNullAssertionID = 0
	}
}
