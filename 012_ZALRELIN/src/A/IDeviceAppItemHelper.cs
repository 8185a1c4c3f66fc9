/*
 * Builds the KYH flags (KYH.I, plus KYH.Z when the boolean is true) and passes an OSK made from
 * the path string to the application's GB.
 */
#region Using Directives
#endregion // Using Directives

namespace A
{
	[TNK]
	public static class IDeviceAppItemHelper
	{
		[TNK]
        public static IInstalledApplication I(GYH I, string Z, string AB, JYH BB, bool CB, ZALRELIN.Device.SyncCompletedHandler DB, object EB, out IDeviceTask FB)
		{
            OSK file = new OSK(Z);
			KYH flags = KYH.I;
			if (CB)
			{
				flags |= KYH.Z;
			}
			// Looks up the target through GYH.I by the OSK's BE, returns that target, and hands
			// back GB's task through FB.
			IInstalledApplication target = I.I(file.BE);
            FB = target.GB(file, BB, flags, DB, EB);
			return target;
		}

		[TNK]
		public static IDeviceTask I(IInstalledApplication I, string Z, string AB, JYH BB, bool CB, ZALRELIN.Device.SyncCompletedHandler DB, object EB)
		{
			KYH flags = KYH.I;
			if (CB)
			{
				flags |= KYH.Z;
			}
            return I.GB(new OSK(Z), BB, flags, DB, EB);
		}
	}
}
