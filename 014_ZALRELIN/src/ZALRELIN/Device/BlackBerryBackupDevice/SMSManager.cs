/*
 * Holds a device's message threads and exposes them through the SMS manager contract. The message
 * count is computed by walking every thread. Notifications are raised through an internal
 * dispatcher. ClearAll empties the thread list and returns an already-built task. Sending and the
 * flat all-messages view return null here.
 */
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.ContentType;
using ZALRELIN.Device.Backup.Serialization;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;


namespace ZALRELIN.Device.BlackBerryBackupDevice {
    using IO = System.IO;
    
    
    internal class SMSManager: ISmsManager, IMobileClearAll {
        
        private BlackBerryDevice device;
        
        /// <summary>
        /// These three capabilities are returned unchanged by Capacitabilities.
        /// </summary>
        private const SmsCapacitabilities capacitities = SmsCapacitabilities.Receiving | SmsCapacitabilities.Querying | SmsCapacitabilities.Sending;
        private SmsThreadList threads;
        
        public SMSManager(BlackBerryDevice device) {
            this.device = device;
			threads = new SmsThreadList(this);
        }

        ISmsThreadList ISmsManager.Threads {
            get {
                return threads;
            }
        }
        ISmsItemList ISmsManager.AllSms {
            get {
                return null;
            }
        }
        
        /// <summary>
        /// SMS数量。
        /// </summary>
        public int SMSCount {
            // Recomputed on every read as the sum of each thread's item count, e.g. threads with 3
            // and 5 messages give 8; nothing is cached.
            get {
				int count = 0;
				foreach (SmsThread thread in threads) {
					count += thread.Items.Count;
				}
				return count;
            }
        }

		public BlackBerryDevice Device {
			get { return this.device; }
		}
		public SmsThreadList Threads {
			get { return this.threads; }
		}
		
		public SmsCapacitabilities Capacitabilities {
			get { return capacitities; }
		}
		
		public event SmsNotificationEventHandler SmsNotification;

		public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task) {
			task = null;
			return null;
		}

		#region Event Dispatch
		internal void OnSmsNotification(SmsNotificationEventArgs e) {
			// The delegate is copied to a local first, so a handler that unsubscribes between the
			// null check and the call cannot leave a null to invoke.
			SmsNotificationEventHandler handlers = this.SmsNotification;
			if (handlers != null) {
				handlers(this, e);
			}
		}
		#endregion 
		#region IMobileClearAll members

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState) {
			this.threads.ListClear();
			return new DummyAsyncTask(true, completed, userState);
		}

		#endregion
	}
}
