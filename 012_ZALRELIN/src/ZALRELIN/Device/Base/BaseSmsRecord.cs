using System;

namespace ZALRELIN.Device.Base
{
	/// <summary>
	/// 短消息，彩信
	/// </summary>
	public class BaseBaseSmsRecord : DataRecord
	{
		/// <summary>
		/// 短信Id
		/// </summary>
		public Int32 id;

		/// <summary>
		/// 通讯录Id
		/// </summary>
		public Int32 contactid;

		/// <summary>
        /// 主题
		/// </summary>
		public String subject;

        /// <summary>
        /// 内容，彩信可以为空；
        /// </summary>
		public String text;

		/// <summary>
		/// 对方的Number；发送：收件人号码；接收：发件人号码
		/// </summary>
		public String number;

		/// <summary>
		/// 类型，发送、接收；
		/// </summary>
		public SmsType smstype;

		/// <summary>
		/// 短信时间
		/// </summary>
		public DateTime time;

		/// <summary>
		/// 发送状态 null/等待发送/正在发送/发送失败 (针对out类型短信)
		/// </summary>
		public SmsSendState sendstate;
		
		/// <summary>
		/// 是否锁定
		/// </summary>
        public Boolean locked;

		/// <summary>
		/// 是否已读
		/// </summary>
		public Boolean read;

		/// <summary>
		/// 初始化.
		/// </summary>
		public BaseBaseSmsRecord()
		{
		}
    };

    /// <summary>
    /// msgcount and unreadcount start at 0. names starts null while numbers starts empty, so
    /// numbers can be iterated without a null check.
    /// </summary>
    public class BaseThreadRecord : DataRecord
    {
        /// <summary>
        /// Threadid
        /// </summary>
        public Int32 id;

        /// <summary>
        /// 消息数
        /// </summary>
        public Int32 msgcount = 0;

        /// <summary>
        /// 未读信息数
        /// </summary>
        public Int32 unreadcount = 0;

        /// <summary>
        /// 短信时间
        /// </summary>
        public DateTime time;
       
        /// <summary>
        /// 是否已读
        /// </summary>
        public bool read;
       
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public SmsContactName[] names = null;

        /// <summary>
        /// Set by the caller; nothing in this record derives it from names or numbers.
        /// </summary>
        public string displayname;
        public SmsSendState laststate;
        public string[] numbers = new string[0];
    }
}
