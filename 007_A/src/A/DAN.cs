namespace A
{
	using System;
	
	
	/// <summary>
	/// Provides data for the status change event.
	/// </summary>
	public class DAN : System.EventArgs
	{
		/// <summary>
		/// This is fixed when the status change is raised.
		/// </summary>
		private EAN currentStatus;
		
		
		private EAN previousStatus;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DAN"/> class.
		/// </summary>
		/// <param name="previousStatus">The previous status.</param>
		/// <param name="currentStatus">The current status.</param>
		public DAN(EAN previousStatus, EAN currentStatus)
		{
			this.previousStatus = previousStatus;
			this.currentStatus = currentStatus;
		}
		
		/// <summary>
		/// Gets the previous status.
		/// </summary>
		public EAN PreviousStatus
		{
			get
			{
				return this.previousStatus;
			}
		}
		
		/// <summary>
		/// Gets the current status.
		/// </summary>
		public EAN CurrentStatus
		{
			get
			{
				return this.currentStatus;
			}
		}
	}
}
