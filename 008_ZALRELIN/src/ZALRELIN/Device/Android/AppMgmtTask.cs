/*
 * Tries to make a chosen package the device's SMS application. A task repeatedly asks the device
 * which package holds the SMS role and compares the answer with the wanted package. If they
 * differ, it sends a set request for the wanted package and then asks again. The query's response
 * handler stores the reported package in a field that the loop reads after the round trip. The
 * getInstalled flag decides whether that answer is also copied into the messaging manager.
 */
namespace ZALRELIN.Device.Android
{
	using System;
	using System.Diagnostics;

	using ZALRELIN.Device.Android.Connection;
	using ZALRELIN.Device.Android.Protocols;
	using ZALRELIN.Device.Android.Protocols.Packets;
	using ZALRELIN.Device.DeviceConnection;
	using ZALRELIN.Device.DeviceConnection.Tasks;

	namespace Co
	{
		
		/// <summary>
		/// Makes a package the default SMS application of the device.
		/// </summary>
		internal class AppMgmtTask : TaskOutputMessageFeed
		{
			MessagingManager messaging;

			/// <summary>
			/// Package named by the device's last smsapp query; GetPackageResponse writes it and
			/// the loop compares it with defaultPackage.
			/// </summary>
			string packageName;

			/// <summary>
			/// Package that should become the SMS application: the constructor argument, or the
			/// configured default when that argument is null or empty.
			/// </summary>
			string defaultPackage;

			/// <summary>
			/// Set once a change has been requested, so later query answers no longer overwrite
			/// messaging.SmsAppName.
			/// </summary>
			bool getInstalled;

			public AppMgmtTask(MessagingManager messaging, string packageName, TaskOutputHandler handler, object context): base(handler, context)
			{	
				this.messaging = messaging;
				this.defaultPackage = packageName;
				if(string.IsNullOrEmpty(defaultPackage)) { defaultPackage = Configuration.Config.Messaging.PackageSmsApp; }
	
				return;
			}

			///
			/// <summary>
			/// Asks the device for its SMS application and requests the change until it matches
			/// </summary>
			/// <returns>true when the package is the SMS application</returns>
			protected override bool OnTryDoing(object input)
			{
				bool result = true;
				// Below Gingerbread no request is sent and the task reports true.
				if(messaging.Device.DeviceInfo.ApiLevel >= ApiLevel.Gingerbread)
				{

					result = false;
					while(this.Working && !result)
					{

						//Request the package name.
						SendTask go = messaging.Device.Connection.Send(
							new IQPacket(IQPacketType.get,
							new MediaIQQuery(
								Configuration.Config.Messaging.ApplicationMediaApp,
								MediaAction.smsapp
							)),
							new IQResponseEventHandler(GetPackageResponse),
							null
						);
						
						if(this.ContinueOnReceive(go))
						{
							// packageName is read here after the query round trip;
							// GetPackageResponse is the handler that fills it in.
							result = String.Equals(defaultPackage, packageName);
							if (!result)
							{
								getInstalled = true;

								Stopwatch timer = Stopwatch.StartNew();
								go = messaging.Device.Connection.Send(
									new IQPacket(IQPacketType.set,
                                    new AppInfoQuery(MediaAction.smsapp, defaultPackage)),
									null,
									null
								);

								bool error = !Receive(Configuration.Config.Messaging.IQErrorCodeForConfirmRequest, ReceiveFlags.None, defaultPackage);

								if(error)
								{
									((ITaskControl)this).SetComplete();
								}

								bool doSleep = this.ContinueOnReceive(go);

								// Keeps each set-and-query round at least 250 ms long, so the loop
								// does not poll the device faster than that.
								if(timer.ElapsedMilliseconds < 250)
								{
									Sleep(250);
								}
							}
						}
						else
						{
							// Leaves the loop with result still false when the query round trip
							// does not continue.
							break;
						}
					}
				}
				return result;
			}

			private void GetPackageResponse(object sender, IQResponseEventArgs e)
			{
				if (e.State == IQResponseType.response)
				{
					InstallAppResponse ia = e.GetResponse<InstallAppResponse>();

					packageName = ia.item.packagename;
					if (!getInstalled)
					{
						messaging.SmsAppName = packageName;
					}
				}
			}

			public string PackageName
			{
				get { return packageName; }
			}
		}
	}
}
