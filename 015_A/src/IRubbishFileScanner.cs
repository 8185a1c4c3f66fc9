/*
 * Contract keyed by RubbishFileType. Two methods take scan-info, file-found and completion
 * callbacks and return an IDeviceTask, two exchange a ZGK, one returns an IRubbishFileList, and
 * one property gives an IAppRubbishList.
 */
using ZALRELIN.Device;

namespace A
{
	public interface IRubbishFileScanner
	{
		IDeviceTask I(RubbishFileType inRubbishFileType, AppScanInfoCallback appScanInfoCallback, FileFoundCallback fileFoundCallback, SyncCompletedHandler callback, object state);

		IDeviceTask Z(RubbishFileType inRubbishFileType, AppScanInfoCallback appScanInfoCallback, FileFoundCallback fileFoundCallback, SyncCompletedHandler callback, object state);

		ZGK AB(RubbishFileType inRubbishFileType);

		void BB(RubbishFileType inRubbishFileType, ZGK findFinishedCallback);

		IRubbishFileList CB(RubbishFileType inRubbishFileType);

		IAppRubbishList DB
		{
			get;
		}
	}
}
