/*
 * Read contract for a message database: existence check, message count, threads, messages overall
 * or per thread, attachments under a root path, and all attachment file names.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
	internal interface ISMSDB : IDisposable
	{
		bool Exists
		{
			get;
		}

		int GetMsgCount();

		IList<IOSThreadRecord> GetThreads();

		IList<IOSSmsRecord> GetItems();

		IList<IOSSmsRecord> GetItems(SmsThread thread);

		IList<IOSAttachmentRecord> GetAttachments(SmsItem item, string smsRootPath);

		IList<String> GetAllAttachmentFileFullNameList();
	}
}
