/*
 * Parses an incoming msg element. After the base id and name, msgType is matched
 * case-insensitively to MsgResponseType, and that type decides whether a body or an error element
 * is read.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	public class MsgResponsePacket : Packet
	{
		private MsgResponseType msgType;
		private MsgBody body;
		private Type bodyType;
		private int errorCode;
		private string errorText;
		public MsgResponsePacket(MsgResponseType msgType)
		{
			this.msgType = msgType;
		}
		public MsgResponsePacket(XmlElement Node, Type bodyType)
		{
			this.bodyType = bodyType;
			Load(Node);
		}
		protected override void Load(XmlElement Node)
		{
			base.Load(Node);
			string value = Node.GetAttribute("msgType");
			// A missing or unrecognized msgType is treated as error, so the error element is
			// looked for next.
			if (!string.IsNullOrEmpty(value))
			{
				try
				{
					this.msgType = (MsgResponseType)Enum.Parse(typeof(MsgResponseType), value, true);
				}
				catch (Exception)
				{
					this.msgType = MsgResponseType.error;
				}
			}
			else
				this.msgType = MsgResponseType.error;
			switch (this.msgType)
			{
				case MsgResponseType.notify:
					XmlElement bodyElement = Node.SelectSingleNode("body") as XmlElement;
					if (bodyElement != null)
					{
						XmlSerializerHelper Helper = new XmlSerializerHelper();
						// Deserialized as the bodyType given to the constructor; a result that
						// does not cast to MsgBody leaves body null.
						body = Helper.Load(bodyElement, bodyType) as MsgBody;
					}
					break;
				case MsgResponseType.error:
					XmlElement errorElement = Node.SelectSingleNode("error") as XmlElement;
					if (errorElement != null)
					{
						int code;
						// A code that is not an integer is stored as 0, and the text is the
						// element's inner text.
						errorCode = int.TryParse(errorElement.GetAttribute("code"), out code) ? code : 0;
						errorText = errorElement.InnerText;
					}
					break;
			}
		}
		#region 属性
		public MsgResponseType MsgType
		{
			get
			{
				return this.msgType;
			}
		}
		public MsgBody Body
		{
			get
			{
				return body;
			}
		}
		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}
		public string ErrorText
		{
			get
			{
				return errorText;
			}
		}
		public override string NodeName
		{
			get
			{
				return "msg";
			}
		}
		#endregion
	}
}
