/*
 * Manages a list of overlay items held by a native video filter. Each member wraps the filter's
 * list interface, makes one call on it and releases that wrapper. The items it returns are handed
 * to the caller unreleased. Items can come from a decoded stream, from a file name with a file
 * provider, or from a bitmap.
 */
namespace A
{
	public class LAN : VideoFilter
	{
		public LAN(IVideoStreamSource vFfilter) : 
				base(vFfilter, A.ZWM.HB, A.ZWM.AD)
		{
		}
		
		public A.IOverlayList Properties
		{
			get
			{
				return A.JHN.I(this.ComObject);
			}
		}
		
		public A.IOverlayItem Add(A.IDecodedStream pTimeline)
		{
			A.IOverlayList handler = this.Properties;
			A.IOverlayItem pElement = handler.I(pTimeline);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(handler);
			return pElement;
		}
		
		public A.IOverlayItem Add(string mURL, A.IEngineFileProvider mFileType)
		{
			A.IOverlayList handler = this.Properties;
			A.IOverlayItem pElement = handler.Z(mURL, mFileType);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(handler);
			return pElement;
		}
		
		public A.IOverlayItem Add(A.IDibBitmap pBStr)
		{
			A.IOverlayList handler = this.Properties;
			A.IOverlayItem pElement = handler.AB(pBStr);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(handler);
			return pElement;
		}
		
		/// <summary>
		/// The count is read from the native list on every call rather than cached, so it follows
		/// any change made to that list.
		/// </summary>
		public int GetCount()
		{
			A.IOverlayList handler = this.Properties;
			int pCount = handler.BB();
			System.Runtime.InteropServices.Marshal.ReleaseComObject(handler);
			return pCount;
		}
		
		/// <param name="mIndex">
		/// The zero-based index of the item to retrieve.
		/// </param>
		public A.IOverlayItem GetItem(int mIndex)
		{
			A.IOverlayList handler = this.Properties;
			A.IOverlayItem pElement = handler.CB(mIndex);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(handler);
			return pElement;
		}
		
		public int IndexOf(A.IOverlayItem pItem)
		{
			A.IOverlayList handler = this.Properties;
			int pIndex = handler.DB(pItem);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(handler);
			return pIndex;
		}
	}
}
