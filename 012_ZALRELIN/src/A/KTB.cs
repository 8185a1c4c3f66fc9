/*
 * Helpers on CBI that forward to its FC member: obsolete wrappers around PNB and FC calls, service
 * lookup, registration and removal through FC viewed as IServiceProvider or IServiceContainer, and
 * checks that compare two CBI values.
 */
using System;
using System.ComponentModel.Design;
using ZALRELIN;
using ZALRELIN.Device;

namespace A
{
	[TNK]
	public static class KTB
	{
		[TNK]
		[Obsolete]
		public static bool I(CBI I)
		{
			return PNB.I(I.FC);
		}

		[Obsolete]
		[TNK]
		public static IDeviceTask I(CBI I, ZALRELIN.Device.SyncCompletedHandler Z, object AB)
		{
			return PNB.I(I.FC, Z, AB);
		}

		[TNK]
		[Obsolete]
		public static void je(CBI I)
		{
			I.FC.HC();
		}

		[TNK]
		[Obsolete]
		public static bool Z(CBI I)
		{
			return PNB.Z(I.FC);
		}

		[TNK]
		[Obsolete]
		public static bool AB(CBI I)
		{
			return PNB.AB(I.FC);
		}

		[Obsolete]
		[TNK]
		public static bool I(CBI I, KVD Z)
		{
			return I.FC.ZB(Z, (ZALRELIN.Device.SyncCompletedHandler)null, default(VWD)).BE();
		}

		[TNK]
		[Obsolete]
		public static CWD jf(CBI I)
		{
			return I.FC.BB();
		}

		[TNK]
		public static T I<T>(CBI device) where T : class
		{
			return (T)((IServiceProvider)device.FC).GetService(typeof(T));
		}

		[TNK]
		public static void I<T>(CBI device, object Z) where T : class
		{
			((IServiceContainer)device.FC).AddService(typeof(T), Z);
		}

		[TNK]
		public static void jg<T>(CBI device) where T : class
		{
			((IServiceContainer)device.FC).RemoveService(typeof(T));
		}

		[TNK]
		public static bool I(CBI I, CBI Z)
		{
			bool result = false;
			if (I != null)
			{
				if (Z != null)
				{
					// Uses the first device's KU unless CYB.I yields a QWH, whose JU then takes
					// its place. The result is true when that value equals the second device's KU
					// or either side is TUD.I. Null arguments give false.
					TUD tUD = I.SC.KU;
					QWH qwh = CYB.I(I.SC);
					if (qwh != null)
					{
						tUD = qwh.JU;
					}
					result = (Z.SC.KU == tUD || tUD == TUD.I || Z.SC.KU == TUD.I);
				}
			}
			return result;
		}

		[TNK]
		public static bool I(CBI I, CBI Z, IBI AB)
		{
			bool result = false;
			if (I != null)
			{
				if (Z != null)
				{
					// Both devices must also carry every flag in AB; when AB is zero, the flag
					// test always passes.
					result = (KTB.I(I, Z) && (I.DB & AB) == AB && (Z.DB & AB) == AB);
				}
			}
			return result;
		}
	}
}
