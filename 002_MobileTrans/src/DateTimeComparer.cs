/*
 * Orders restore list items newest first by comparing the second item's backup creation time
 * against the first's.
 */
using System;
using System.Collections.Generic;

namespace MobileTrans
{
    class DateTimeComparer : IComparer<RestoreListItem>
    {
        public DateTimeComparer()
        {
        }

        public int Compare(RestoreListItem x, RestoreListItem y)
        {
            return y.BackupFileInfo.CreationTime.CompareTo(x.BackupFileInfo.CreationTime);
        }
    }

}
