/*
 * Uploads an app package through the inherited read-and-send flow. Only if that upload succeeded
 * does it issue an install request for the uploaded path and keep the reply in InstallAppResponse.
 * Cancel stops any pending install request first, then the base operation.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Util.Streams
{
	internal class GenericFileStreamInstallApp : GenericFileStreamRead
	{
		private InstallAppResponse iar;
		private AppInstallLocation appLocation;
		private VirtualCommand aisq;

		public GenericFileStreamInstallApp(ICancelObject cancelProvider, ManagedReadStream fileStream, string remoteFilePath, AppInstallLocation appLocation, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, fileStream, remoteFilePath, dispatcher, tag)
		{
			this.appLocation = appLocation;
		}

		#region Methods
		public override void Cancel()
		{
			if (aisq != null)
				aisq.Cancel();
			base.Cancel();
		}
		#endregion


		protected override bool OnExecute(object sender)
		{
			bool sResult = base.OnExecute(sender);
			if (sResult)
			{
				// The install request targets LocalFilePath, which the base constructor set from
				// remoteFilePath, so the package is installed from the location it was just
				// uploaded to.
				aisq = InstallAppCommand.CreateRequest(CancelProvider, LocalFilePath, appLocation, new IQResponseEventHandler(OnInstallAppResponse), null, StreamHelper.CompleteCheckInterval);
				bool pResult = DoWork(aisq);
			}
			return sResult;
		}


		private void OnInstallAppResponse(object sender, IQResponseEventArgs e)
		{
			switch (e.State)
			{
				case IQResponseType.response:
					iar = e.GetResponse<InstallAppResponse>();
					break;

				case IQResponseType.error:
					// An error reply copies its code and text into the progress state and moves on
					// with Next; a response only stores the reply.
					ProgressState = e.ErrorCode;
					ProgressText = e.ErrorText;
					Next();
					break;
			}
		}

		public InstallAppResponse InstallAppResponse
		{
			get { return iar; }
		}

	}
}
