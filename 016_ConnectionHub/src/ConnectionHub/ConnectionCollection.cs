/*
 * Holds QVD connections in a list guarded by the list's SyncRoot, with searches that scan in
 * insertion order and return the first match or null. The Find overloads split connections by JD:
 * the EVD one looks only at XVD.Channel connections, the matcher one skips them, and the string
 * one needs a case-insensitive TB match plus an exact JD. A collection built as owner disposes the
 * connections that Clear, Remove and RemoveAt take out.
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
public sealed class ConnectionCollection :System.MarshalByRefObject,ICollection,ICollection<QVD>,ZUD,IEnumerable, IEnumerable<QVD>
	{
		/// <summary>
		/// Every locking member locks this list's SyncRoot, the same object the SyncRoot property
		/// hands out.
		/// </summary>
		private List<QVD> mConns;
		private bool mOwnConnection;

		/// <summary>
		/// 建立空集合实例
		/// </summary>
		/// <param name="isOwnConnection">标识新集合是否拥有集合连接的所有权</param>
		internal ConnectionCollection(bool isOwnConnection)
		{
			mConns = new List<QVD>();
			mOwnConnection = isOwnConnection;
		}

		/// <summary>
		/// 引入一个连接到连接集合中
		/// </summary>
		/// <param name="conn">连接实例</param>
		/// <returns>被引入连接在连接集合中的索引位置</returns>
		public int Add(QVD conn)
		{
			// The index is the count read before the add under the same lock, so with 3
			// connections the new one gets index 3.
			lock (this.SyncRoot)
			{
				int iResult = this.mConns.Count;

				this.mConns.Add(conn);

				return iResult;
			}
		}

		
		/// <summary>
		/// 查找通道类型连接中匹配指定目标信息的连接
		/// </summary>
		/// <param name="peerInfo">目标信息</param>
		/// <returns>查找结果</returns>
		public VVD Find(EVD peerInfo)
		{
			if (peerInfo != null)
			{
				lock (SyncRoot)
				{
                    foreach (var conn in mConns)
                    {
                        // The cast to VVD below relies on this check that JD is XVD.Channel.
                        if (conn.JD == XVD.Channel)
                        {
							VVD channel = (VVD)conn;
                            EVD info = channel.DE.KBB;

                            // Matching uses peerInfo's Equals override against the channel's
                            // DE.KBB.
                            if (peerInfo.Equals((object)info))
                            {
                                return channel;
                            }
                        }
                    }
				}
			}

			return null;
		}

		
		/// <summary>
		/// 查找连接集合中(通道类型连接除外)满足匹配条件的连接
		/// </summary>
		/// <param name="matcher">匹配条件</param>
		/// <returns>查找结果</returns>
		public QVD Find(MVD matcher)
		{
			if (matcher != null)
			{
				lock (SyncRoot)
				{
                    foreach (var conn in mConns)
                    {
                        // Channel connections are never offered to the matcher.
                        if (conn.JD != XVD.Channel)
                        {
                            if (matcher.AB(conn))
                            {
                                return conn;
                            }
                        }
                    }
				}
			}

			return null;
		}


		/// <summary>
		/// 查找指定配对类型连接集合中匹配指定设备识别码的连接
		/// </summary>
		/// <param name="peerInfo">设备识别码</param>
		/// <param name="peerType">配对类型</param>
		/// <returns>查找结果</returns>
		public QVD Find(string peerInfo, XVD peerType)
		{
			// Null or empty text never matches; TB is compared ordinally ignoring case, so "abc"
			// matches "ABC", and JD must then equal peerType.
			if (!string.IsNullOrEmpty(peerInfo))
			{
				lock (SyncRoot)
				{
                    foreach (var conn in mConns)
                    {
                        if (string.Equals(conn.DE.TB, peerInfo, StringComparison.OrdinalIgnoreCase))
                        {
                            if (conn.JD == peerType)
                            {
								return conn;
                            }
                        }
                    }
				}
			}

			return null;
		}


		/// <summary>
		/// 检查连接集合中是否存在匹配指定目标信息(设备识别码)且在指定配对类型连接集合中的已加载连接
		/// </summary>
		/// <param name="peerInfo">设备识别码</param>
		/// <param name="peerType">配对类型</param>
		public bool Contains(string peerInfo, XVD peerType)
		{
			// Same test as Find(string, XVD), reporting only whether a match exists.
			if (!string.IsNullOrEmpty(peerInfo))
			{
				lock (SyncRoot)
				{
                    foreach (var conn in mConns)
                    {
                        if (string.Equals(conn.DE.TB, peerInfo, StringComparison.OrdinalIgnoreCase))
                        {
                            if (conn.JD == peerType)
                            {
								return true;
                            }
                        }
                    }
				}
			}

			return false;
		}
		
	public void CopyTo(System.Array array, int index) {
		lock (this.SyncRoot)
		{
        ((System.Collections.ICollection)(this.mConns)).CopyTo(array, index);
		}
	}

	
	public int Count {
		get {
			return this.mConns.Count;
		}
	}

	
	/// <summary>
	/// Reported true, yet GetEnumerator, the indexer, Count, Contains(QVD) and CopyTo(QVD[], int)
	/// take no lock; callers iterating while others change the list must lock SyncRoot.
	/// </summary>
	public bool IsSynchronized {
		get {
			return true;
		}
	}
	
/// <summary>
/// Copies under the lock into a new array, a snapshot unaffected by later changes.
/// </summary>
public QVD[] ToArray(){
    lock(this.SyncRoot){
        return this.mConns.ToArray();
    }
}
	
	public object SyncRoot {
		get {
			return ((System.Collections.ICollection)(this.mConns)).SyncRoot;
		}
	}
	
	/// <summary>
	/// Enumerates the live list; changing it mid-enumeration makes the enumerator throw
	/// InvalidOperationException.
	/// </summary>
	public System.Collections.IEnumerator GetEnumerator() {
		return this.mConns.GetEnumerator();
	}
	
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public QVD this[int index] {
		get {
			return this.mConns[index];
		}
		set {
			this.mConns[index] = value;
		}
	}
	



        void System.Collections.Generic.ICollection<QVD>.Add(QVD item)
        {
            lock (this.SyncRoot)
            {
                mConns.Add(item);
            }
        }

        public void Clear()
        {

            Queue<QVD> queue;

            lock (this.SyncRoot)
            {
                // Items move to a queue and the list empties under the lock, so the Dispose calls
                // below run outside it.
                queue = new Queue<QVD>(this.mConns);
                this.mConns.Clear();
            }

            if (mOwnConnection)
            {

                foreach (var conn in queue)
                {
                    conn.Dispose();

                }

            }

        }

        public bool Contains(QVD item)
        {
            return mConns.Contains(item);
        }

        public void CopyTo(QVD[] array, int arrayIndex)
        {
            mConns.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(QVD item)
        {
            lock (this.SyncRoot)
            {

                bool result = this.mConns.Remove(item);

                // Here disposal runs inside the lock, unlike Clear and RemoveAt.
                if (mOwnConnection)
                {

                    item.Dispose();

                }

                return result;
            }
        }
        public void RemoveAt(int index)
        {
            QVD item;

            lock (this.SyncRoot)
            {
                // The item is read first so it can be disposed after the lock; an out-of-range
                // index throws ArgumentOutOfRangeException before anything changes.
                item = this.mConns[index];

                this.mConns.RemoveAt(index);
            }

            if (mOwnConnection)
            {

                item.Dispose();

            }
        }
        IEnumerator<QVD> IEnumerable<QVD>.GetEnumerator()
        {
            return (IEnumerator<QVD>)this.mConns.GetEnumerator();
        }
    }
}
