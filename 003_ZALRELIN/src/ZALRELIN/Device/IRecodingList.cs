/*
 * Declares a list of recording media that grows from file names and is read by index or id.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	public interface IRecodingList : ICollection, IDataItemList
	{
    /// <summary>
    /// Takes a file name and returns the resulting media entry.
    /// </summary>
    IRecordingMedia Add(string fileName);
		void Clear();		
		bool Remove(IRecordingMedia value);
		void RemoveAt(int index);
		IRecordingMedia Find(object id);

		IRecordingMedia this[int index]
		{get; }
	}
}
