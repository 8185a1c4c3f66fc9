using System;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
	/// <summary>
	/// 账户类
	/// </summary>
	internal class JI : RLH
	{
		/// <summary>
		/// 用户账户名称
		/// </summary>
		protected string I;
		/// <summary>
		/// 同步类型
		/// </summary>
		protected string Z;
		/// <summary>
		/// 同步数据
		/// </summary>
		protected int el;
		/// <summary>
		/// 来源类型
		/// </summary>
		protected SLH em;
		/// <summary>
		/// 用户账户类
		/// </summary>
		public JI(ContactAccountResponse.AccountNode node)
		{
			// Names containing "@" are classed as Email; null or empty names give Unknown.
			bool flag = (!string.IsNullOrEmpty(node.name)) && node.name.Contains("@");
			this.I = node.name;
			this.Z = node.type;
			if (flag)
			{
				this.em = SLH.Email;
			}
			else
			{
				this.em = SLH.Unknown;
			}
			this.el = node.sync;
		}
		/// <summary>
		/// 复制当前账户信息
		/// </summary>
		public virtual object HF()
		{
			// Shallow copy of all fields.
			JI copy = (JI)base.MemberwiseClone();
			return copy;
		}

		#region RLH Members
		/// <summary>
		/// 账户名称 
		/// </summary>
		public string GE
		{
			get
			{
				return this.I;
			}
			set
			{
				this.I = value;
			}
		}
		/// <summary>
		/// 同步类型
		/// </summary>
		public string MH
		{
			get
			{
				return this.Z;
			}
			set
			{
				this.Z = value;
			}
		}
		/// <summary>
		/// 同步数据
		/// </summary>
		public int GZ
		{
			get
			{
				return this.el;
			}
		}
		/// <summary>
		/// 账户来源类型
		/// </summary>
		public SLH NH
		{
			get
			{
				return this.em;
			}
		}
		/// <summary>
		/// 添加或修改账户信息
		/// </summary>
		public bool OH
		{
			// Always true; assigned values are discarded.
			get
			{
				return true;
			}
			set
			{
			}
		}
		#endregion
	}
}
