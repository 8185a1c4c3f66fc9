/*
 * Keeps a locked list of LVD peer records. FindByPeerInfo and Contains compare each record's TB,
 * read through SUD, with the given text ignoring case, and FindByPeerHardePointer compares an ENB
 * with each record's KBB. Failed finds return DefaultPeerInfo.Value and a failed Contains returns
 * false.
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
public sealed class PeerInfoCollection :ICollection,IEnumerable
	{
		private List<LVD> peerInfos;

		public PeerInfoCollection()
		{
			peerInfos = new List<LVD>();
		}



        /// <summary>
		/// 引入数据实体到集合中
		/// </summary>
		/// <param name="peer">数据实体</param>
		/// <returns>数据实体在集合中的索引位置</returns>
        public int Add(LVD peer)
        {
			// The index is the count taken before the add under the lock, so with two records the
			// new one is at index 2.
			lock (this.SyncRoot)
			{
				int iResult = this.peerInfos.Count;

				this.peerInfos.Add(peer);

				return iResult;
			}
        }
            

        /// <summary>
		/// 引出数据实体从集合中
		/// </summary>
		/// <param name="peer">数据实体</param>
		/// <returns>指示数据实体是否已被成功引出</returns>
        public bool Remove(LVD peer)
        {
			lock (this.SyncRoot)
			{
				// Removes the first record equal to peer, returning false if there is none.
				return this.peerInfos.Remove(peer);
			}
        }




			
		/// <summary>
		/// 查找指定设备识别码的数据实体
		/// </summary>
		/// <param name="peerInfo">设备识别码</param>
		/// <returns>查找结果</returns>
		public LVD FindByPeerInfo(string peerInfo)
		{
			lock (SyncRoot)
			{
				foreach(var peerInfomation in peerInfos)
				{
					// A record that does not implement SUD throws InvalidCastException here.
					if (string.Equals(((SUD)peerInfomation).TB, peerInfo, StringComparison.OrdinalIgnoreCase))
					{
						return peerInfomation;
					}
				}

				return DefaultPeerInfo.Value;
			}
		}

		
		public LVD FindByPeerHardePointer(ENB peerid)
		{
			lock( SyncRoot )
			{
				foreach(var peerInfomation in peerInfos)
				{
					// Matching uses peerid's Equals override against KBB, and the first match
					// wins.
					if( peerid.Equals((object)peerInfomation.KBB))
					  return peerInfomation;
				}

				return DefaultPeerInfo.Value;
			}
		}
		/// <summary>
		/// 检查集合中是否存在指定设备识别码的数据实体
		/// </summary>
		/// <param name="peerInfo">设备识别码</param>
		public bool Contains(string peerInfo)
		{
			lock (SyncRoot)
			{
				foreach(var peerInfomation in peerInfos)
				{
					// There is no empty-text guard here, unlike ConnectionCollection: a null
					// peerInfo matches a record whose TB is null.
					if (string.Equals(((SUD)peerInfomation).TB, peerInfo, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}

			return false;
		}
	public void CopyTo(System.Array array, int index) {
		lock (this.SyncRoot)
		{
        ((System.Collections.ICollection)(this.peerInfos)).CopyTo(array, index);
		}
	}

	public int Count {
		get {
			return this.peerInfos.Count;
		}
	}

	public bool IsSynchronized {
		get {
			return true;
		}
	}
	
/// <summary>
/// Copies under the lock into a new array, a snapshot unaffected by later adds or removes.
/// </summary>
public LVD[] ToArray(){
    lock(this.SyncRoot){
        return this.peerInfos.ToArray();
    }
}
	
	public object SyncRoot {
		get {
			return ((System.Collections.ICollection)(this.peerInfos)).SyncRoot;
		}
	}
	
	public System.Collections.IEnumerator GetEnumerator() {
		return this.peerInfos.GetEnumerator();
	}
	
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public LVD this[int index] {
		get {
			return this.peerInfos[index];
		}
		set {
			this.peerInfos[index] = value;
		}
	}

	}
}
