using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// A list of junk files with totals and an ignore setting.
	/// </summary>
	public interface SPC : IList<TPC>, ICollection<TPC>, IEnumerable<TPC>, IEnumerable
	{
		long TotalFileSize
		{
			get;
		}

		int TotalCounts
		{
			get;
		}

		TPC I(string filePath);

		AppIgnoreType Z
		{
			get;
		}
	}
}
