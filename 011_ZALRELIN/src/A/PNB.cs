/*
 * Static wrappers that ask a QVD for tasks through VB, YB and AC.
 */
namespace A {
	
	[NNB()]
	public static class PNB
	{
		[NNB()]
		[System.Obsolete()]
		public static bool I(QVD I)
		{
			// The obsolete overloads return false when no task is created, and otherwise the
			// result of BE() on the task.
			IDeviceTask task = I.VB(BWD.CB, System.IntPtr.Zero, 0, null, OOB.I);
			return task != null && task.BE();
		}
		
		[NNB()]
		public static IDeviceTask I(QVD I, ZALRELIN.Device.SyncCompletedHandler Z, object AB)
		{
			return I.VB(BWD.CB, System.IntPtr.Zero, 0, Z, AB);
		}
		
		[NNB()]
		[System.Obsolete()]
		public static bool Z(QVD I)
		{
			IDeviceTask task = I.YB(null, OOB.I);
			return task != null && task.BE();
		}
		
		[NNB()]
		[System.Obsolete()]
		public static bool AB(QVD I)
		{
			IDeviceTask task = I.AC(FWD.Z, null, OOB.I);
			return task != null && task.BE();
		}
	}
}
