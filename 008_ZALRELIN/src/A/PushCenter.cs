/*
 * Routes pushed XML packets to handlers registered under XPath queries. Dispatch queues each
 * packet on the thread pool. The worker takes the lock and tests every registered query against
 * the packet's owner document, then calls each matching handler outside the lock, passing this
 * center and the packet.
 */
using Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;


namespace A
{
	/// <summary>
	/// 实现push处理中心.
	/// 数据结构: 
	/// xpath->action
	/// </summary>
    public class PushCenter
    {
		private Dictionary<string, IL> keyActions;
		public PushCenter()
		{
			this.keyActions = new Dictionary<string, IL>();
		}
		/// <summary>
		/// 注册事件.
		/// </summary>
		/// <param name="query">符合xpath规范的查询语句.</param>
		/// <param name="Notify">事件委托, 将用响应事件触发.</param>
		public void Register(string query, IL Notify)
		{
			lock (keyActions)
			{
				// Registering a query that already exists replaces its handler; Dictionary.Add
				// alone would throw on the duplicate key.
				if (keyActions.ContainsKey(query))
				{
					bool bRET = keyActions.Remove(query);
				}
				keyActions.Add(query, Notify);
			}
		}
		/// <summary>
		/// 取消注册事件.
		/// </summary>
		public bool Unregister(string query)
		{
			lock (keyActions)
			{
				return keyActions.Remove(query);
			}
		}
		/// <summary>
		/// 接收一个Xml报文, 然后分发到各个事件委托. 内部将一个一个来调用.
		/// </summary>
		public void Dispatch(XmlElement packet)
		{
			bool ret = ThreadPool.QueueUserWorkItem(DoOnce, packet);
		}
		private void DoOnce(object data)
		{
			XmlElement packet = data as XmlElement;
			List<IL> items = new List<IL>();
			lock (keyActions)
			{
				// Queries run against the whole owner document, not just this element, so a query
				// matches if its node exists anywhere in that document.
				XmlDocument ownerDocument = packet.OwnerDocument;
				foreach (KeyValuePair<string, IL> kvp in keyActions)
				{
					XmlNode node = ownerDocument.SelectSingleNode(kvp.Key);
					if (node != null)
					{
						items.Add(kvp.Value);
					}
				}
			}
			// Handlers are called on this snapshot after the lock is released, so a handler can
			// register or unregister without breaking the enumeration. A handler that throws only
			// has its message traced, and the rest still run.
			foreach (IL Action in items)
			{
				try
				{
					Action(this, packet);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(ex.Message);
				}
			}
		}
		public bool Contains(string query)
		{
			return keyActions.ContainsKey(query);
		}
	}
}
