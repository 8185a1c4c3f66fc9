/*
 * Keeps the device's voicemail list, saved as the "Voicemails.list" plist through the device
 * FileManager. VoicemailManager handles clearing and save preparation itself: ClearAll runs
 * ClearWork on a started AsyncTask, and PrepareSave chooses a completed dummy task, a list load or
 * a clear according to the purpose. VoicemailList does the load and save, rebuilding items from
 * stored records and tracking the highest id so that Add can give each new voicemail the next one.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    using Serialization;

    class VoicemailManager : IVoicemailManager
    {
        private BackupDevice device;
        private VoicemailList voicemailList;

        public VoicemailManager(BackupDevice device)
        {
            this.device = device;
            this.voicemailList = new VoicemailList(this);
        }

        #region IVoicemailManager Members

        public BackupDevice Device
        {
            get
            {
                return this.device;
            }
        }

        public IVoicemailList Voicemails
        {
            get { return this.voicemailList; }
        }
        #endregion

        #region IMobileResManager members

        public string[] SupportFileExtensions
        {
            get { return VoicemailManager.supportFileExtensions; }
        }
        private static string[] supportFileExtensions = new string[]
        {
            "*",   "mp3", "mp2", "aac", "ogg",  "m4a", "flac", "wav", "m4r"
        };

        public IEncodeParams EncodeParams
        {
            get
            {
                return Conversion.EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize,
                    MediaType.Music, MobilePlatformID.All);
            }
        }

        #endregion

        #region IMobileMediaCapacitability Members

        public MediaCapacitability Capacitabilities
        {
            get { return (MediaCapacitability.PC2Mobile | MediaCapacitability.Mobile2PC | MediaCapacitability.Add | MediaCapacitability.Remove); }
        }

        #endregion

        /// <summary>
        /// Starts the task before it is returned; the list is cleared when ClearWork runs.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(
                new AsyncTaskWorkCallback(this.ClearWork),
                null,
                completed,
                userState
                );
            task.Start();
            return task;
        }

        /// <summary>
        /// Runs inside the task: empties the list, marks it synced and raises its version, so
        /// PrepareSave for Mobile2PC treats the cleared list as loaded.
        /// </summary>
        private bool ClearWork(AsyncTask task, object userState)
        {
            this.voicemailList.ListClear();
            this.voicemailList.SyncState = SyncState.Success;
            this.voicemailList.IncVersion();

            return true;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.PC2Mobile:
                    // Nothing is prepared for this purpose; a dummy task with a true result is
                    // handed back.
                    return new DummyAsyncTask(true, completed, userState);

                case PurposeOfPrepareSave.Mobile2PC:
                    // A list that is already loaded is not read again; otherwise the plist is
                    // loaded before the save.
                    if (this.voicemailList.SyncState == SyncState.Success)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return this.voicemailList.Load(completed, userState);
                    }

                case PurposeOfPrepareSave.Replace:
                    return ClearAll(completed, userState);

                default:
                    // Any other purpose value throws, with "Purpose" as the parameter name.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Returns null rather than a task, so callers must check the result before using it.
            return null;
        }
    }

    class VoicemailList : ReadWriteSyncItemList<Voicemail, IVoicemail>,
        IVoicemailList
    {
        private VoicemailManager owner;

        public VoicemailList(VoicemailManager owner)
        {
            this.owner = owner;
        }

        #region Sync service

        protected override bool OnSave(AsyncTask task, object userState)
        {
            VoicemailContent content = new VoicemailContent();
            content.Voicemails = base.GetRecords<VoicemailRecord>();

            bool result = owner.Device.FileManager.SavePList(VoicemailListName, content);
            // Changes are accepted only after a successful write, so a failed save leaves them
            // pending.
            if (result)
            {
                base.AcceptChanges();
            }
            return result;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Cleared first, so a reload replaces the items instead of appending to them.
            base.ListClear();

            VoicemailContent content
                = owner.Device.FileManager.LoadPList<VoicemailContent>(VoicemailListName);
            // A missing plist, or one without a voicemail array, leaves the list empty and still
            // reports success.
            if (content != null)
            {
                if (content.Voicemails != null)
                {
                    foreach (VoicemailRecord record in content.Voicemails)
                    {
                        Voicemail voicemail = new Voicemail(owner, record);
                        this.ListAdd(voicemail);
                        voicemail.AcceptChanges();
                        // Tracks the highest loaded id, for example loaded ids 2 and 5 leave maxId
                        // at 5.
                        if ((long)voicemail.Id > maxId)
                        {
                            maxId = (long)voicemail.Id;
                        }
                    }
                }
                return true;
            }

            return true;
        }

        #endregion

        #region Voicemail list interface
        /// <summary>
        /// Ids count up from the highest id in this list, including loaded records.
        /// </summary>
        public IVoicemail Add(string number, DateTime time, double duration, VoicemailState state)
        {
            Voicemail voicemail = new Voicemail(owner, number, time, duration, state);
            // With maxId at 5 the new voicemail gets 6. maxId is not reset when the list is
            // cleared, so ids keep counting upward.
            voicemail.Id = ++maxId;
            this.Add(voicemail);
            return voicemail;
        }

        public IVoicemail Find(object id)
        {
            IVoicemail result = null;
            foreach (IVoicemail voicemail in this)
            {
                // object.Equals also compares boxed types, so an id passed as an int does not
                // match one held as a long; the first match wins and no match returns null.
                if (object.Equals(voicemail.Id, id))
                {
                    result = voicemail;
                    break;
                }
            }
            return result;
        }

        void IVoicemailList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IVoicemail IVoicemailList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion

        private const string VoicemailListName = "Voicemails.list";
        private long maxId = 0;
    }
}
