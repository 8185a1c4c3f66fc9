/*
 * The task module of a backup, built around one ReminderEntryList. Z sets the state to
 * Synchronizing and starts a composite RUK task around the list's load. OnSyncCompleted then sets
 * the state to Synchronized or Failed. XB empties the list, marks it synchronized, calls its NHB
 * and returns a completed TTK. YB picks one of these by direction, and AB runs the list's AB
 * inside an RUK.
 */
using System;
using System.Xml.Serialization;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	/// <summary>
	/// Task service
	/// </summary>
    class ReminderStore : QCI, NBI, OEI, IDeviceModule
    {
        #region Fields
        /// <summary>
        /// Internal so that ReminderEntryList can reach the backup's RC.
        /// </summary>
        internal XZ Backup;
        private ZGK _syncState;
        private ReminderEntryList _reminders;
        #endregion

        #region Constructors
        public ReminderStore(XZ backup)
        {
            Backup = backup;
            _reminders = new ReminderEntryList(this);
        } 
        #endregion

        #region Implement of tasks service
        public IDeviceTask Z(SyncCompletedHandler complite, object parameter)
        {
            // The state changes before the task starts, so SyncState reports Synchronizing while
            // the load runs.
            _syncState = ZGK.Synchronizing;

            RUK result = new RUK(
                this.OnSyncCompleted,
                complite,
                null,
                parameter);
            // The list task is added to the composite first and started through ITK.IB afterwards.
            result.VF((IDeviceTask)_reminders.NHB(null, LHB.I));
            ((ITK)result).IB();

            return result;
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Any result other than IHK.Complete counts as Failed.
            if (e.Result == IHK.Complete)
            {
                _syncState = ZGK.Synchronized;
            }
            else
            {
                _syncState = ZGK.Failed;
            }
        }
        public ZGK SyncState
        {
            get
            {
                return _syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return _reminders.SyncVersion;
            }
        }
        public AHK CB
        {
            // The module reports both read and write access.
            get { return AHK.Read | AHK.Write; }
        }
        #endregion

        public IDeviceTask XB(SyncCompletedHandler complite, object parameter)
        {
            // The list is emptied and marked synchronized before NHB runs, and the store's own
            // state is then set to Synchronized without waiting.
            _reminders.ListClear();
            _reminders.SyncState = ZGK.Synchronized;
            
            _reminders.NHB();

            _syncState = ZGK.Synchronized;

            // The TTK is created with true, and it is returned after NHB has been called.
            return new TTK(true, complite, parameter);
        }

        public IDeviceTask YB(OBI syncDir, SyncCompletedHandler complite, object parameter)
        {

            switch (syncDir)
            {
                // Returns a TTK created with true and does no other work.
                case OBI.DeviceToComputer:
                    return new TTK(true, complite, parameter);
                case OBI.ComputerToDevice:
                    // Loads only when the store is not already synchronized, so a second call with
                    // this direction does not reload.
                    if (this.SyncState == ZGK.Synchronized)
                    {
                        return new TTK(true, complite, parameter);
                    }
                    else
                    {
                        return Z(complite, parameter);
                    }
                case OBI.Full:
                    return XB(complite, parameter);
                default:
                    // Any other direction throws ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(KHB.I(67));
            }
        }

        public IDeviceTask ZB(OBI syncDir, SyncCompletedHandler complite, object parameter)
        {
            // Always returns null, so callers get no task back.
            return null;
        }

        public RCI VD
        {
            get
            {
                return _reminders;
            }
        }

        public DHK BB
        {
            get
            {
                return DHK.Tasks;
            }
        }

        public IDeviceTask AB(SyncCompletedHandler complite, object parameter)
        {
            RUK result = new RUK(
                complite,
                parameter);
            // Composite task around the list's AB. Unlike Z, no completion callback updates
            // SyncState here.
            result.VF(_reminders.AB(null, LHB.I));
            ((ITK)result).IB();

            return result;
        }

        public SEI WO
        {
            get
            {
                return this._reminders.WO;
            }
        }

        public IDeviceTask XO(SyncCompletedHandler complite, object parameter)
        {
            return _reminders.XO(complite, parameter);
        }
    }
}
