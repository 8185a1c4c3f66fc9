/*
 * Holds the device's list of `iPodPlaylist` items, backed by the database reached through
 * `parentDevice.NHB`. `I` creates a playlist with an id taken from that database and adds it. `AB`
 * gathers the pending changes into one `RUK` batch task and queues it. `Z` queues `RPG`, which
 * rebuilds the list from the database while keeping locally added items and items marked `MANUAL`.
 * `syncState` moves from `Syncing` to `UpToDate` after a full reload, and to `NeedsUpdate` when a
 * refresh stops early or fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mono.iPod.ipoddevice {
	internal class iPodPlaylists : ZALRELIN.Device.DataItemList <iPodPlaylist, LCI>, KCI, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH {
		private APG parentDevice;
		private ZGK syncState;
		/// <summary>
		/// Never changed; read through `BB`.
		/// </summary>
		private DHK listType = DHK.Tracks;

		public iPodPlaylists (APG parentDevice)
		{
			this.parentDevice = parentDevice;
		}
		
		public LCI I (string title)
		{
			// The new playlist's id comes from the `out` parameter of `NHB.TB`.
			long TB;
			bool B = this.NHB.TB (out TB);
			iPodPlaylist ipodTrack = new iPodPlaylist (TB, title);
			
			this.Add (ipodTrack);
			
			return ipodTrack;
		}
		
		public IDeviceTask Z (ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg)
		{
			this.syncState = ZGK.Syncing;
			RPG asyncObj = new RPG (this, completedHandler, asyncArg);
			bool B = this.NHB.I (asyncObj);
			bool d = asyncObj.IB ();
			
			return asyncObj;
		}
		
		public IDeviceTask AB (ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg)
		{
			return this.AB (completedHandler, (ZALRELIN.Device.SyncItemCompletedHandler) null, asyncArg);
		}
		
		/// <summary>
		/// Items marked `SYNCREPLACE` or `MANUAL` are skipped. Each remaining item's task from `AF`
		/// is added to the single batch, which is queued once.
		/// </summary>
		public IDeviceTask AB (ZALRELIN.Device.SyncCompletedHandler completedHandler, ZALRELIN.Device.SyncItemCompletedHandler handler, object asyncArg)
		{
			RUK asyncObj = new RUK (completedHandler, asyncArg);
			
			foreach (iPodPlaylist track in this.GetChanges ()) {
				if ((track.OB & QXH.SYNCREPLACE) != QXH.SYNCREPLACE && (track.OB & QXH.MANUAL) != QXH.MANUAL)
					asyncObj.VF (track.AF (handler, asyncArg));
			}

			this.NHB.AB (asyncObj);
			return asyncObj;
		}
		
		LCI KCI.OD (object id)
		{
			// `id` must be a boxed `long`; a boxed `int` makes the unboxing throw
			// `InvalidCastException`.
			return this.OD ((long) id);
		}
		
		/// <summary>
		/// Linear search by `TB`; returns null when no item matches.
		/// </summary>
		public new iPodPlaylist OD (long id)
		{
			foreach (iPodPlaylist track in ((IEnumerable <LCI>) this)) {
				if (track.TB == id)
					return track;
			}
			return null;
		}
		
		protected override void SZ (NWH item)
		{
			base.SZ (item);
		}

		/// <summary>
		/// Sets the back-reference `IAB` only when `item.I` is `TRACK` or `MANUALX`.
		/// </summary>
		protected override void OL (NWH item)
		{
			base.OL (item);
			
			if (item.I == JWH.TRACK || item.I == JWH.MANUALX) {
				iPodPlaylist track = (iPodPlaylist) item.I;
				track.IAB = this;
			}
		}

		public DHK BB {
			get { return this.listType; }
		}
		
		public ZGK SyncState {
			get { return this.syncState; }
		}
		
		public AHK CB {
			get { return AHK.ReadWrite; }
		}
		
		/// <summary>
		/// `SyncRoot`, `HostDevice` and `DeviceSource` all return the same `parentDevice.PS.VC`
		/// object.
		/// </summary>
		public object SyncRoot {
			get { return this.parentDevice.PS.VC; }
		}
		
		public VMG NHB {
			get { return this.parentDevice.NHB; }
		}
		
		public HGK HostDevice {
			get { return this.parentDevice.PS.VC; }
		}
		
		public YUK DeviceSource {
			get { return this.parentDevice.PS.VC; }
		}
		
		bool KCI.QN (LCI item)
		{
			return base.Contains (item);
		}
		
		void KCI.Clear ()
		{
			base.Clear ();
		}
		
		bool KCI.RN (LCI item)
		{
			return base.Remove (item);
		}
		
		void KCI.RemoveAt (int index)
		{
			base.RemoveAt (index);
		}
		
		LCI KCI.this [int index] {
			get { return base [index]; }
		}
		
		int ISyncVersioned.SyncVersion
		{
			get { return base.SyncVersion; }
		}
		
		class RPG : MKG
		{
			iPodPlaylists trackList;
			
			public RPG (iPodPlaylists sender, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg) : base (sender, asyncArg, completedHandler)
			{
				this.trackList = sender;
			}
			
			protected override void WC ()
			{
				NKG pc = new NKG (this, 3);
				base.SC = IHK.Finished;
				VMG iTunesDB = trackList.NHB;
				
				// When `BB` reports true, the list is marked `UpToDate` and is not reloaded.
				if (iTunesDB.BB) {
					trackList.syncState = ZGK.UpToDate;
					this.OC ();
					return;
				}
				
				trackList.syncState = ZGK.Syncing;
				try {
					List <iPodPlaylist> addedTracks = new List <iPodPlaylist> ();
					Dictionary <long, iPodPlaylist> removedTracks = new Dictionary <long, iPodPlaylist>();
					// The flagged items must be collected before `ListClear` empties the list. If
					// two `MANUAL` items share a `TB`, `Dictionary.Add` throws, and the `finally`
					// block leaves the state as `NeedsUpdate`.
					for (int i = trackList.Count - 1; i >= 0; i--)
					{
						iPodPlaylist track = trackList [i] as iPodPlaylist;
						if ((track.OB & QXH.SYNCADD) == QXH.SYNCADD)
							addedTracks.Add (track);
						if ((track.OB & QXH.MANUAL) == QXH.MANUAL)
							removedTracks.Add (track.TB, track);
					}
					
					trackList.ListClear ();
					// `LKG.I` is checked at 20 and 50, then at `j*100/total` for each entry. With
					// 4 entries those are 0, 25, 50 and 75. With 0 entries the loop body never
					// runs, so there is no division by zero.
					if (LKG.I (pc, 20))
					{
						pc.VF ();
						return;
					}
					
					UMG [] tracks = iTunesDB.QB ();
					if (LKG.I (pc, 50))
					{
						pc.VF ();
						return;
					}
					
					int total = tracks.Length;
					int j = 0;
					
					pc.PD ();
					foreach (UMG track in tracks) {
						if (LKG.I (pc, j * 100 / total))
						{
							pc.VF ();
							return;
						}
						
						++j;
						if (track.FB)
							continue;
						
						// Database entries whose id matches a `MANUAL` item are skipped, because
						// the local objects are re-added after the loop.
						if (!removedTracks.ContainsKey (track.I))
						{
							iPodPlaylist iPodTrack = new iPodPlaylist (track);
							int currentPos = 0;
							
							PMG mediaFlags = iTunesDB.EC ();
							long [] trackIds = iTunesDB.SB (track.I, mediaFlags);
							// Child items get positions 0, 1, 2, … in the order `SB` returns their
							// ids.
							for (int k = 0; k < trackIds.Length; ++k)
							{
								long trackId = trackIds [k];
								iPodPlaylistItem group = new iPodPlaylistItem (iPodTrack, trackId, currentPos++);
								iPodTrack.HBB.ListAdd (group);
								group.AU ();
							}

							trackList.ListAdd (iPodTrack);
							iPodTrack.AU ();
						}
					}

					// A locally added item is re-added only if no reloaded entry has the same
					// `TB`.
					foreach (iPodPlaylist ipodTrack in addedTracks) {
						if (!ContainsTrack (ipodTrack))
							trackList.ListAdd (ipodTrack);
					}

					foreach (KeyValuePair <long, iPodPlaylist> kvp in removedTracks)
						trackList.ListAdd (kvp.Value);

                    base.SC = IHK.Finished;
					trackList.syncState = ZGK.UpToDate;
				}
				finally {
					if (iTunesDB != null)
						iTunesDB.DB ();
					if (trackList.syncState == ZGK.Syncing)
						trackList.syncState = ZGK.NeedsUpdate;
					pc.VF ();
				}
			}
			
			/// <summary>
			/// Linear scan comparing `TB` values.
			/// </summary>
			private bool ContainsTrack (iPodPlaylist trackToFind)
			{
				bool result = false;
				
				foreach (LCI entry in (IEnumerable <LCI>) trackList) {
					iPodPlaylist track = (iPodPlaylist) entry;
					
					if (trackToFind.TB == track.TB) {
						result = true;
						break;
					}
				}
				return result;
			}
			
			/// <summary>
			/// Any final status other than `Finished` marks the list `NeedsUpdate`.
			/// </summary>
			protected override void TC (EventArgs e)
			{
				if (base.VF != IHK.Finished)
					this.trackList.syncState = ZGK.NeedsUpdate;
				
				base.TC (e);
			}
		}
	}
}
