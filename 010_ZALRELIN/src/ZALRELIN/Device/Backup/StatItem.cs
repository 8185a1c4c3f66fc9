/*
 * Holds a count and a size for one kind of data, along with a dirty flag and a load state set
 * inside the assembly.
 */
namespace ZALRELIN.Device.Backup
{
	internal class StatItem : IStatItem 
	{
		private long size;
		private int count;
		/// <summary>
		/// Where the figures stand: loading, loaded or failed.
		/// </summary>
		internal SyncState statState;
		public bool IsDirtied { get; set; }
		public long	Size						{ get { return this.size; } set { this.size = value; } }
		public int	Count						{ get { return this.count; } set { this.count = value; } }

		public StatItem()
		{
		}
		public StatItem(int count, long size)
		{
			this.count = count;
			this.size = size;
		}
		/// <summary>
		/// Zeroes count and size only; statState and IsDirtied keep their values.
		/// </summary>
		public void Reset()
		{
			this.count = 0;
			this.size = 0;
		}
	}
}
