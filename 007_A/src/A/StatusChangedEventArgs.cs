namespace A
{
	using System;
	
	
	/// <summary>
	/// Provides data for the status change event.
	/// </summary>
	public class StatusChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// This is fixed when the status change is raised.
		/// </summary>
		private TranscoderStatus currentStatus;
		
		
		private TranscoderStatus previousStatus;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="StatusChangedEventArgs"/> class.
		/// </summary>
		/// <param name="previousStatus">The previous status.</param>
		/// <param name="currentStatus">The current status.</param>
		public StatusChangedEventArgs(TranscoderStatus previousStatus, TranscoderStatus currentStatus)
		{
			this.previousStatus = previousStatus;
			this.currentStatus = currentStatus;
		}
		
		/// <summary>
		/// Gets the previous status.
		/// </summary>
		public TranscoderStatus PreviousStatus
		{
			get
			{
				return this.previousStatus;
			}
		}
		
		/// <summary>
		/// Gets the current status.
		/// </summary>
		public TranscoderStatus CurrentStatus
		{
			get
			{
				return this.currentStatus;
			}
		}
	}
}
