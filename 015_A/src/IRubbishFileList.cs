/*
 * A list of IRubbishFile entries with total size and count, lookup by file path, and one
 * AppIgnoreType.
 */
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	public interface IRubbishFileList : IList<IRubbishFile>, ICollection<IRubbishFile>, IEnumerable<IRubbishFile>, IEnumerable
	{
		long TotalFileSize
		{
			get;
		}

		int TotalCounts
		{
			get;
		}

		IRubbishFile I(string filePath);

		AppIgnoreType Z
		{
			get;
		}
	}
}
