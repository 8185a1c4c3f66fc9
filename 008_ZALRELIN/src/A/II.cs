/*
 * Represents one contact group whose fields live in the record base.AQ, an HI. It turns the
 * group's pending action (base.BU) into add, remove or update requests sent over the owner's
 * channel. It handles add replies and lists the owner's contacts that belong to the group. A group
 * can be built empty, from a name, or from a received ContactGroupNode. LB is the entry point: it
 * asks GZ for a request and sends it only when one is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
	/// <summary>
	/// 联系人分组
	/// </summary>
	internal class II : VVD<II.HI>, QLH, XVD, ANH, WKH, YJK
	{
		/// <summary>
		/// The owner supplies the contact list scanned by JH and the channel (owner.GZ.PC) that LB
		/// sends requests on.
		/// </summary>
		private CH owner;
		/// <summary>
		/// The order is kept only on this object, not in the HI record, so it never goes into the
		/// nodes built by HI.EB.
		/// </summary>
		private int order;
		internal II(CH owner)
		{
			this.owner = owner;
		}
		internal II(CH owner, string name)
			: this(owner)
		{
			base.AQ.Z = name;
		}
		/// <summary>
		/// HI.EB(node) overwrites every record field, the id included, with the values from the
		/// received node.
		/// </summary>
		internal II(CH owner, ContactGroupNode node)
			: this(owner)
		{
			base.AQ.EB(node);
		}

		/// <summary>
		/// 复制一个联系人分组
		/// </summary>
		public object HF()
		{
			// The copy gets the name through the constructor, then the id, order, account name and
			// account type; the note and the HI fields with no property here are not copied.
			II copy = new II(this.owner, this.GE);
			copy.WC = this.WC;
			copy.LH = order;
			copy.IF = IF;
			copy.JF = JF;
			return copy;
		}
		/// <summary>
		/// 添加删除更新联系人分组
		/// </summary>
		public MMK LB(DKK callback, object state)
		{
			// GZ returns null when no request is needed, for example a delete or update of a group
			// whose id is 0, so nothing is sent then.
			WJ request = GZ(callback, state);
			if (null != request)
			{
				request.FB(this.owner.GZ.PC);
			}
			return request;
		}

		public WJ GZ(DKK callback, object state)
		{
			// Any pending action other than add, delete or update falls through to the final
			// return null.
			switch (base.BU)
			{
				case YVD.add:
					return CreateRequest(MediaAction.add, new IQResponseEventHandler(OnGroupResponse), callback, state);
				case YVD.delete:
					// With id 0 no remove request is built: YQ runs locally and the callback, if
					// any, is invoked at once with AKK.FI and an empty message.
					if (this.WC != 0)
					{
						return CreateRequest(MediaAction.remove, null, callback, state);
					}
					this.YQ();
					if (null != callback)
					{
						callback(this, new EKK(state, this, AKK.FI, 0, string.Empty, FKK.EI));
					}
					break;
				case YVD.update:
					if (this.WC != 0)
					{
						return CreateRequest(MediaAction.update, null, callback, state);
					}
					// An update of a group with id 0 calls base.VT instead of building a request.
					base.VT();
					break;
			}
			return null;
		}
		private WJ CreateRequest(MediaAction action, IQResponseEventHandler handler, DKK callback, object state)
		{
			// For remove the node carries only the id; for add and update it carries all record
			// fields (see HI.EB(YVD)).
			ContactGroupNode node = this.AQ.EB(base.BU);
			IQPacket packet = new IQPacket(IQPacketType.set, new ContactGroupQuery(action, node));
			YJ request = new YJ(this, packet, handler, callback, state);
			return request;
		}
		/// <summary>
		/// Only add requests use this handler. Just the first returned item is read, because the
		/// loop breaks after one pass. If its oldid is non-zero, its new id replaces WC and YQ is
		/// called.
		/// </summary>
		private void OnGroupResponse(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				ContactGroupResponse response = e.GetResponse<ContactGroupResponse>();
				if (null != response.items)
				{
					foreach (ContactGroupNode node in response.items)
					{
						if (0 != node.oldid)
						{
							this.WC = node.id;
							this.YQ();
						}
						break;
					}
				}
			}
		}

		#region QLH Members
		/// <summary>
		/// Every contact in owner.PO is cast to GI, which throws if an item is not a GI. A contact
		/// is added when any of its ZF memberships has RG equal to WC, and the break adds it at
		/// most once.
		/// </summary>
		public FLH[] JH
		{
			get
			{
				int id = this.WC;
				List<FLH> contacts = new List<FLH>();
				foreach (FLH item in this.owner.PO)
				{
					GI contact = (GI)item;
					foreach (WLH membership in contact.ZF)
					{
						if (membership.RG == id)
						{
							contacts.Add(item);
							break;
						}
					}
				}
				return contacts.ToArray();
			}
		}
		#endregion
		#region QLH Members
		/// <summary>
		/// WC, GE, KH, IF and JF read and write the AQ record directly; only LH uses the local
		/// order field.
		/// </summary>
		public int WC
		{
			get
			{
				return this.AQ.I;
			}
			set
			{
				this.AQ.I = value;
			}
		}

		public string GE
		{
			get
			{
				return this.AQ.Z;
			}
			set
			{
				this.AQ.Z = value;
			}
		}

		public string KH
		{
			get
			{
				return this.AQ.AB;
			}
			set
			{
				this.AQ.AB = value;
			}
		}

		public string IF
		{
			get
			{
				return this.AQ.BB;
			}
			set
			{
				this.AQ.BB = value;
			}
		}

		public string JF
		{
			get
			{
				return this.AQ.CB;
			}
			set
			{
				this.AQ.CB = value;
			}
		}

		public int LH
		{
			get
			{
				return this.order;
			}
			set
			{
				this.order = value;
			}
		}
		#endregion

		#region 数据存储记录实现
		/// <summary>
		/// 联系人分组属性信息
		/// </summary>
		public class HI : WVD
		{
			/// <summary>
			/// 联系人组编号
			/// </summary>
			public int I;
			/// <summary>
			/// 同步的唯一标记
			/// </summary>
			public string ei;
			/// <summary>
			/// 组名称
			/// </summary>
			public string Z;
			/// <summary>
			/// 备注信息
			/// </summary>
			public string AB;
			/// <summary>
			/// 账户名称
			/// </summary>
			public string BB;
			/// <summary>
			/// 账户类型
			/// </summary>
			public string CB;
			/// <summary>
			/// 同步数据源
			/// </summary>
			public string DB;
			/// <summary>
			/// 版本信息
			/// </summary>
			public int ej;
			/// <summary>
			/// 是否标记为null(删除)
			/// </summary>
			public bool ek;
			/// <summary>
			/// The Random instance is seeded with a new Guid's hash and gives a non-negative
			/// provisional id; EB(node) later replaces it with the node's id.
			/// </summary>
			public HI()
			{
				Random r = new Random(Guid.NewGuid().GetHashCode());
				I = r.Next();
			}

			/// <summary>
			/// 根据获取到的数据组信息节点设置信息对象
			/// </summary>
			public void EB(ContactGroupNode node)
			{
				this.I = node.id;
				this.ei = node.systemid;
				this.Z = node.name;
				this.AB = node.note;
				this.BB = node.accountname;
				this.CB = node.accounttype;
				this.DB = node.sourceid;
				this.ej = node.version;
				// Any non-zero dirty value sets ek to true; EB(YVD) turns it back into 1 or 0.
				this.ek = (0 == node.dirty) ? false : true;
			}

			/// <summary>
			/// 根据当前的设置创建数据组节点
			/// </summary>
			public ContactGroupNode EB(YVD action)
			{
				ContactGroupNode node = new ContactGroupNode();
				node.id = this.I;
				// Every action other than add or update, such as delete, yields a node with only
				// the id set.
				if (action != YVD.add && action != YVD.update)
				{
					return node;
				}
				node.systemid = this.ei;
				node.name = this.Z;
				node.note = this.AB;
				node.accountname = BB;
				node.accounttype = this.CB;
				node.sourceid = this.DB;
				node.version = this.ej;
				node.dirty = !ek ? 0 : 1;
				return node;
			}
		}
		#endregion
	}
}
