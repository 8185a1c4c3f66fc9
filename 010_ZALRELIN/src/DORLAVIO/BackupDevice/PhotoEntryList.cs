using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	using Utilities;

	/// <summary>
	/// Media item collection
	/// </summary>
	class PhotoEntryList : ObjectKeyMediaList<PhotoEntry, IAlbumPhoto>, IAlbumPhotoCollection
	{
		#region Fields
		private ZCB _backup;
		#endregion

		#region Constructors
		public PhotoEntryList(ZCB backup)
		{
			_backup = backup;
		} 
		#endregion

		IAlbumPhoto IAlbumPhotoCollection.OD(object id)
		{
			return base.OD(id);
		}

		void IAlbumPhotoCollection.Clear()
		{
			base.Clear();
		}

		bool IAlbumPhotoCollection.RN(IAlbumPhoto value)
		{
			return base.Remove(value);
		}

		void IAlbumPhotoCollection.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IAlbumPhoto IAlbumPhotoCollection.get_SN(int index)
		{
			return base[index];
		}

        #region new object
        public IAlbumPhoto I(string xpath)
        {
            // A single DateTime.Now value fills both timestamps, so the added and modified times
            // of a new photo are exactly equal.
            DateTime lastTime = DateTime.Now;
            return this.I(xpath, MediaType.Image, lastTime, lastTime);
        }

        public IAlbumPhoto I(string xpath, MediaType type, DateTime addedTime, DateTime modifiedTime)
        {
            // ZOK.AB works on the caller's path and RPK.AB joins the result onto the backup's LB.
            string LB = RPK.AB(_backup.LB, ZOK.AB(xpath));
            // The pre-increment changes the counter on the backup itself. If gs is 41, the photo
            // gets id 42 and gs stays at 42 for the next call.
            PhotoEntry m = new PhotoEntry(_backup, ++_backup.IGB.gs, LB, type, addedTime, modifiedTime);
            m.JB = _backup.JB;
            this.Add(m);
            return m;
        }
        #endregion

        #region gallery changed handler

        protected override void OL(NWH e)
        {
            base.OL(e);
            switch (e.I)
            {
                case JWH.Insert:
                case JWH.Modify:
                case JWH.Delete:
                    // Other change kinds fall through. Even these three call BAB only when FAB
                    // equals IWH.USB.
                    if (_backup.FAB == IWH.USB)
                    {
                        _backup.BAB();
                    }
                    break;
            } 
        }
        #endregion

    }
}
