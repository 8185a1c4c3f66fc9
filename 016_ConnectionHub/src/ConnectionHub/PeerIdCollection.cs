/*
 * Keeps a locked list of ENB peer ids matched by their EB text, ignoring case. Add(string) reuses
 * an entry that Find returns and calls its OC method; otherwise it creates and stores a new ENB,
 * reporting which through isnew. Lookups that find nothing return DefaultPeerId.Value.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;





namespace ConnectionHub {
internal sealed class PeerIdCollection :ICollection,IEnumerable
	{
		private List<ENB> mPeerIds;

		public PeerIdCollection()
		{
			mPeerIds = new List<ENB>();
		}

		/// <summary>
		/// 尝试添加设备识别码
		/// </summary>
		/// <param name="peerId">设备识别码</param>
		public ENB Add(string peerId)
		{
			bool isnew;
			return Add(peerId ,out isnew);
		}
		public ENB Add(string peerId ,out bool isnew)
		{
			// Find takes this same lock again, which Monitor allows on one thread. The lookup and
			// the add therefore act as one step, so concurrent Add(string) calls cannot both
			// create an entry for one id.
			lock (this.SyncRoot)
			{
				isnew = false;
				var pid = Find(peerId);
				if ( null == pid)
				{
					pid = new ENB(peerId);
					mPeerIds.Add(pid);
					isnew = true;
				}
				else
				{
					pid.OC();
				}
				return pid;
			}
		}
		
		/// <summary>
		/// Appends without the duplicate check Add(string) makes; returns the index the item
		/// received.
		/// </summary>
		public int Add(ENB item)
		{
			lock (this.SyncRoot)
			{
				int iResult = this.mPeerIds.Count;

				this.mPeerIds.Add(item);

				return iResult;
			}
		}

		public bool Remove(ENB item)
		{
			lock (this.SyncRoot)
			{
				return this.mPeerIds.Remove(item);
			}
		}
		


		
		/// <summary>
		/// 查找集合中匹配标识的设备识别码
		/// </summary>
		/// <param name="identity">标识</param>
		/// <returns>查找结果</returns>
		public ENB Find(string identity)
		{
			lock (this.SyncRoot)
			{
				foreach (var item in this.mPeerIds)
				{
					if (string.Equals(item.EB, identity, StringComparison.OrdinalIgnoreCase))
					{
						// When SOK.BB is false and RXD.DB yields non-empty text for the identity,
						// an EB match also needs KB to equal the identity, ignoring case;
						// otherwise the scan moves on to later entries.
						if (SOK.BB == false)
						{
							string guid2 = RXD.DB(identity);
							if (!string.IsNullOrEmpty(guid2))
							{
								if (!string.Equals(item.KB, identity, StringComparison.OrdinalIgnoreCase))
								{
									continue;
								}
							}
						}
						

						return item;
					}
				}

				return DefaultPeerId.Value;
			}
		}
		

		public ENB Find(ENB pid)
		{
			lock (this.SyncRoot)
			{
				foreach (var item in this.mPeerIds)
				{
					if (pid.Equals((object)item))
					{
						return item;
					}
				}

				return DefaultPeerId.Value;
			}
		}

		/// <summary>
		/// 检查集合中是否存在匹配标识的设备识别码
		/// </summary>
		/// <param name="identity">标识</param>
		public bool Contains(string identity)
		{
			lock (this.SyncRoot)
			{
				foreach (var item in this.mPeerIds)
				{
					// Only EB is checked, so Contains can be true where Find(string) skips the
					// entry on the KB test.
					if (string.Equals(item.EB, identity, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}

				return false;
			}
		}
	public void CopyTo(System.Array array, int index) {
		lock (this.SyncRoot)
		{
        ((System.Collections.ICollection)(this.mPeerIds)).CopyTo(array, index);
		}
	}

	public int Count {
		get {
			return this.mPeerIds.Count;
		}
	}

	public bool IsSynchronized {
		get {
			return true;
		}
	}
	
public ENB[] ToArray(){
    lock(this.SyncRoot){
        return this.mPeerIds.ToArray();
    }
}
	
	public object SyncRoot {
		get {
			return ((System.Collections.ICollection)(this.mPeerIds)).SyncRoot;
		}
	}
	
	public System.Collections.IEnumerator GetEnumerator() {
		return this.mPeerIds.GetEnumerator();
	}
	
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public ENB this[int index] {
		get {
			return this.mPeerIds[index];
		}
		set {
			this.mPeerIds[index] = value;
		}
	}
}}
