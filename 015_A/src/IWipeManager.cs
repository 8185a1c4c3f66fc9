using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Wipes the device by level and category, reporting each step through WipeStepChangedEventHandler.
	/// </summary>
	public interface IWipeManager
	{
		AGK FullWipe(WipeLevel wipeLevel, WipeCategory wipeCategory, SyncCompletedHandler callback, WipeStepChangedEventHandler handler, object userdata);

		AGK PartWipe(WipeLevel wipeLevel, WipeSomeCategory wipeCategory, SyncCompletedHandler callback, WipeStepChangedEventHandler handler, object userdata);

		/// <summary>
		/// Checks a single path and returns a yes-or-no result.
		/// </summary>
		bool AB(string path);
	}
}
