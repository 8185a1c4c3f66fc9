/*
 * Voicemail item over a BaseVoicemailRecord, adding name, number and play-state properties that
 * read and write the record's fields directly.
 */
using System;

namespace ZALRELIN.Device.Base
{
	public abstract class BaseVoicemail<T> : BasePlayableMedia<T> where T : BaseVoicemailRecord, new()
	{
        public BaseVoicemail()
        {
        }

        public BaseVoicemail(T record)
            : base(record)
        {
        }

        /// <summary>
        /// Stored in the record's Title field, so Name and the media title are the same value.
        /// </summary>
        public String Name
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }

        public String Number
        {
            get { return Record.Number; }
            set { Record.Number = value; }
        }

        public VoicemailState State
        {
            get { return Record.State; }
            set { Record.State = value; }
        }
    }
}
