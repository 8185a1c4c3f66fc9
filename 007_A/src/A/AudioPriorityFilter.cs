namespace A
{
	/// <summary>
	/// The priority setting for the audio chain. MediaTranscoder writes 0 here when priority is disabled.
	/// </summary>
	public class AudioPriorityFilter : AudioFilter
	{
		public AudioPriorityFilter(IAudioStreamSource _FilterGraph) : 
				base(_FilterGraph, A.ZWM.DB, A.ZWM.ZC)
		{
		}
		
		public A.IAudioPriority Properties
		{
			get
			{
				return A.PHN.I(this.ComObject);
			}
		}
		
		/// <summary>
		/// This is not cached; each access creates and releases a property wrapper.
		/// </summary>
		public int Priority
		{
			get
			{
				A.IAudioPriority properties = this.Properties;
				int priority = properties.GetPriority();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return priority;
			}
			set
			{
				A.IAudioPriority properties = this.Properties;
				properties.SetPriority(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
