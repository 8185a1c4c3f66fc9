/*
 * Enumerates label kinds for entries such as phone numbers, fax lines, web pages, dates and
 * messaging accounts, numbered from Other = 0 upward.
 */
using System.Reflection;

namespace ZALRELIN.Device.iTunesBackup.Common
{
    [Obfuscation(ApplyToMembers = true, Exclude = false)]
	enum PropertyLabelId
	{
		/// <summary>
		/// Sits below the zero-based range so it can mark a label matching no listed kind.
		/// </summary>
		Unknown = -1,

		Other = 0,

		Home = 1,

		Work = 2,

		Mobile = 3,

		Main = 4,

		Homefax = 5,

		Workfax = 6,

		Otherfax = 7,

		Pager = 8,

		HomePage = 9,

		Anniversary = 10,

		Birthday = 11,

		iPhone = 12,

		AssistantPhone = 13,

		Radio = 14,

		AIM = 15,

		MSN = 16,

		Yahoo = 17,

		ICQ = 18,

		Jabber = 19,

		QQ = 20,

		Skype = 21,

		GoogleTalk = 22,

		Facebook = 23,

		Gadu = 24,

		IM = 25,
	}
}
