/*
 * Request and message shapes for app management. AppInfoQuery and AppQuery serialize under the
 * AppInfo namespace with an action and an installedappinfo child. RunAppQuery fixes its action to
 * the android.intent.action.MAIN string. The MsgBody subclasses describe pushed notices that
 * MsgResponseEventArgs.GetBody<T> can read by type.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	#region IQ
    #region Read
    public class AppInfoQuery : IQQuery
    {
        public MediaAction action;
        /// <summary>
        /// DefaultValue(false) means issystem is left out of the XML unless it is true.
        /// </summary>
        [DefaultValue(false), ]
        public bool issystem = false;
        [XmlElement("installedappinfo")]
        public AppNode item;
        public AppInfoQuery(MediaAction action, int pageSize, bool isSystem)
            : base(Query.AppInfo, pageSize)
        {
            this.action = action;
            issystem = isSystem;
        }
        /// <summary>
        /// A null or empty packname leaves item null, so no installedappinfo element is written and
        /// the query carries only the action.
        /// </summary>
        public AppInfoQuery(MediaAction action, string packname )
            : base(Query.AppInfo )
        {
            this.action = action;
            if (!string.IsNullOrEmpty(packname))
                this.item = new AppNode(packname);
        }

        public class AppNode
        {
            public string packagename=null;
            [DefaultValue(0)]
            public int issystem = 0;
            public AppNode(string packagename)
            {
                this.packagename = packagename;
            }
        }
    }
	#endregion

	#region Install
	public class AppQuery : IQQuery
    {
        public MediaAction action;
        [XmlElement("installedappinfo")]
        public AppNode item;
        /// <summary>
        /// AppNode is a struct, so its fields can be assigned without constructing it first. A
        /// location value of 0 is left out because of DefaultValue(0).
        /// </summary>
        public AppQuery(MediaAction action, string packagePath, AppInstallLocation location)
            : base(Query.AppInfo )
        {
            this.action = action;
			this.item.sourcedir = packagePath;
			this.item.location = (int)location;
        }
        public struct AppNode
		{
			public string sourcedir;
            [DefaultValue(0)]
			public int location;
		}
    }
	#endregion

	#region RunMe
	public class RunAppQuery :IQQuery
	{
		[XmlElement("installedappinfo")]
		public RunAppNode item;
		/// <summary>
		/// The constructor only sets the package name, so every RunAppQuery sends this action.
		/// </summary>
		public string action = "android.intent.action.MAIN";
		public RunAppQuery(string packageName)
			: base(Query.AppInfo)
		{
			this.item.packagename = packageName;
		}
		public struct RunAppNode
		{
			public string packagename;
		}
	}
	#endregion

	#region Msg
	/// <summary>
	/// Each subclass adds one named child element to the inherited body attributes and can be given
	/// as T to GetBody&lt;T&gt; to read that element.
	/// </summary>
	public class AppPackageAddMsgBody : MsgBody
	{
		[XmlElement("packageadd")]
		public PackageAddNode item;
		public class PackageAddNode
		{
			public string name;
		}
	}
	public class AppPackageRemoveMsgBody : MsgBody
	{
		[XmlElement("packageremove")]
		public PackageRemoveNode item;
		public class PackageRemoveNode
		{
			public string name;
		}
	}
	public class RootRequestConfirmMsgBody : MsgBody
	{
		[XmlElement("confirmonphone")]
		public RootRequestConfirmNode item;
		public class RootRequestConfirmNode
		{
			public RootRequestConfirmType type;
		}
	}
    public class AppMessageNotifyBody : MsgBody
    {
		[XmlElement("notify")]
		public AppMessageNode item;
		public class AppMessageNode
		{
			public string tickerText;
			public string title;
			public string text;
			public string summarytext;
			public string textlines;
			public string packagename;
            public long time;
        }
    }
	#endregion
	#endregion
}
