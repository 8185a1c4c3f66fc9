/*
 * Defines an internal contract for a connection control that keeps a device, an opposite device
 * and a third SeDevice, raises events as devices change, load or disconnect, and loads statistics
 * that feed transfer parameters.
 */
using System;
using ZALRELIN.Control;
using ZALRELIN.Device;

namespace MobileTrans
{
    interface IConnectControl
    {
        ConnectionPageType CurrentPage { get; set; }

        string Title { get; set; }

		IMobileDevice Device { get; set; }

		IMobileDevice OppositeDevice { get; set; }

        IMobileDevice SeDevice { get; set; }

		bool StatLoaded { get; }

		bool HaveCopy { get; }

		bool CanCopyContacts { get; }

        event EventHandler DeviceChanged;

        event EventHandler DeviceLoaded;

        event EventHandler DeviceDisConnected;

        event EventHandler DeviceStatChanged;

        event EventHandler SwitchAnotherDeviceClick;

        event EventHandler DeviceStateLoaded;

        /// <summary>
        /// Both skip arguments let the caller name up to two devices the switch must pass over.
        /// </summary>
        void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2);

        void ResetStatisticsInfo();

        /// <summary>
        /// The forceReload flag lets a caller ask for a fresh load even when StatLoaded already
        /// reports loaded statistics.
        /// </summary>
        void LoadStatisticsInfo(IMobileDevice destDevice, bool forceReload);

        void CBSDataCollectTransInfo(MobileTrans.UI.TransMode currentMode);

		TransferParam GetTransferParam();

		void SetTransferContentChecked(MobileTrans.UI.TransferContent content, bool bChecked);

    }
}
