/*
 * Sets out the read-mostly view a transfer task gives its parts: cache path, state, device
 * presence, cancellation and progress.
 */
namespace MobileTrans
{
    public interface IRootTransferTask
    {
        string			TransferCachePath		{ get; }
		bool			CleanBeforeTransfer		{ get; }
        TransferWorkState CurrentState			{ get; }
        bool			IsCompleted				{ get; }
        bool			IsCanceled				{ get; }
        string			TransferTipInfo			{ get; set; }
        MobileTrans.UI.Transface	TransferUI				{ get; }
        bool			IsDevicesOnline			{ get; }

        void Cancel();

        bool CheckDestDeviceFreeSpace(long needSpace);

        /// <summary>
        /// Progress is reported per group ID, so each group advances on its own.
        /// </summary>
        void UpdateProgress(int nGroupID, int step);
    }
}
