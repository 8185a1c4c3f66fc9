/*
 * Track collection owned by one IPG module: it finds tracks by TB or by LB with a linear scan,
 * creates new tracks whose ids come from the owner's database, points IAB of notified tracks back
 * at itself, and exposes its base list operations through the XXH interface.
 */
using System;
using System.Collections.Generic;
namespace A
{
    using System;
    using System.Collections;
    using System.Data.SQLite;

    using MediaTagLib;
    using WUL.Multimedia;
    using WUL.Utilities;
    using ZALRELIN;
    using ZALRELIN.Device;
    internal class PlayableMediaList : DataItemList<PlayableMedia, IPlayableMediaInfo>, XXH, ICollection, IEnumerable, HWH
    {
        private IPG owner;
        public PlayableMediaList(IPG owner)
        {
            this.owner = owner;
        }
        /// <summary>
        /// The id is unboxed straight to long, so a boxed int or any other type throws
        /// InvalidCastException.
        /// </summary>
        IPlayableMediaInfo XXH.OD(object id)
        {
            return OD((long)id);
        }
        /// <summary>
        /// Returns the first track whose TB equals the id, or null when none does.
        /// </summary>
        public IPlayableMediaInfo OD(long id)
        {
            PlayableMedia track;
            using (IEnumerator<IPlayableMediaInfo> enumerator = ((IEnumerable<IPlayableMediaInfo>)this).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    track = (PlayableMedia)enumerator.Current;
                    if (track.TB == id)
                    {
                        return track;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Uses string.Compare, which is culture-sensitive and case-sensitive, and returns the
        /// first match or null.
        /// </summary>
        public IPlayableMediaInfo OD(string name)
        {
            PlayableMedia track;
            using (IEnumerator<IPlayableMediaInfo> enumerator = ((IEnumerable<IPlayableMediaInfo>)this).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    track = (PlayableMedia)enumerator.Current;
                    if (string.Compare(track.LB, name) == 0)
                    {
                        return track;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The owner's database assigns the id through NB for the kind mapped from the category,
        /// and the track is added only after ND has stored that id.
        /// </summary>
        public IPlayableMediaInfo I(string name, MediaCategoryType category)
        {
            PlayableMedia track = new PlayableMedia(name, category);
            long id;
            owner.Database.NB(out id, IPG.NHB(category));
            track.ND(id);
            Add(track);
            return track;
        }
        protected override void OL(NWH args)
        {
            base.OL(args);
            if (args.I == JWH.BB || args.I == JWH.Z)
            {
                PlayableMedia track = (PlayableMedia)args.I;
                track.IAB = this;
            }
        }
        public IPG NHB
        {
            get
            {
                return owner;
            }
        }
        /// <summary>
        /// These explicit XXH members forward straight to the base list.
        /// </summary>
        bool XXH.QN(IPlayableMediaInfo item)
        {
            return base.Contains(item);
        }
        void XXH.Clear()
        {
            base.Clear();
        }
        bool XXH.RN(IPlayableMediaInfo item)
        {
            return base.Remove(item);
        }
        void XXH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        IPlayableMediaInfo XXH.get_SN(int index)
        {
            return base[index];
        }
    }
} 
