namespace ZALRELIN.Device.Backup.Archive
{
	/// <summary>
	/// 启用分段支持
	/// </summary>
	public interface IZipSegmentStream
	{
		/// <summary>
		/// 分段序号, 按顺序0, 1, 2,...排序 
		/// </summary>
		int SegmentIndex { get; }

	}
}
