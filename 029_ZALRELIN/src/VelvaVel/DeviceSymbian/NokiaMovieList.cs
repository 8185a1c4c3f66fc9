/*
 * Holds the NokiaMovie items found by a scan and exposes them through HDI. NHB creates and appends
 * a movie. Name-based lookups either throw NotSupportedException or return null, and the explicit
 * HDI members forward to the base DataItemList.
 */
using System;
using System.Collections.Generic;

namespace VelvaVel.DeviceSymbian
{
    internal class NokiaMovieList : ZALRELIN.Device.DataItemList<NokiaMovie, IDI>, HDI, HWH, System.Collections.IEnumerable, System.Collections.ICollection
    {
        public NokiaMovieList() 
        { }

        /// <summary>
        /// There is no duplicate check: each call appends a new movie, even for a path already
        /// listed.
        /// </summary>
        public IDI NHB(ABI info, NokiaFileManager store)
        {
            NokiaMovie ms = new NokiaMovie(store, info);
            this.Add(ms);
            return ms;
        }

        public IDI I(string name)
        {
            // Forwards with the Video category to the overload below, which throws
            // NotSupportedException.
            return this.I(name, ZALRELIN.Device.MediaCategoryType.Video);
        }

        public IDI I(string name, ZALRELIN.Device.MediaCategoryType category)
        {
            throw new NotSupportedException();
        }

        #region ICollection<MMedia> Members

        public IDI I(string name, string path)
        {
            // This lookup returns null for any name and path.
            return null;
        }

        public IDI OD(string name)
        {
            throw new NotSupportedException();
        }

        public IDI OD(object id)
        {
            throw new NotSupportedException();
        }

        bool HDI.QN(IDI item)
        {
            return this.Contains(item);
        }

        void HDI.Clear()
        {
            base.Clear();
        }

        bool HDI.RN(IDI item)
        {
            return this.Remove(item);
        }

        void HDI.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IDI HDI.get_SN(int index)
        {
            return this[index];
        }

        #endregion
    }
}
