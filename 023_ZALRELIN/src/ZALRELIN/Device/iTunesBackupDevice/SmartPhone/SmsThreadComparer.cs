/*
 * Orders database threads newest first by comparing their time fields in reverse.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
	public class SmsThreadComparer : IComparer<SmsDBThread>
	{
		public SmsThreadComparer()
		{
		}

		public int Compare(SmsDBThread x, SmsDBThread y)
		{
			// The arguments are swapped so a later time sorts earlier; equal times compare as 0.
			return DateTime.Compare(y.time, x.time);
		}
	}
}
