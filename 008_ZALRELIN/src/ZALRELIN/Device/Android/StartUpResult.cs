namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// 启动结果
    /// </summary>
	public enum StartUpResult
	{
        /// <summary>
        /// 正常
        /// </summary>
		Ok ,
        /// <summary>
        /// 不能运行
        /// </summary>
		Error, 
        /// <summary>
        /// 不存在
        /// </summary>
		NotExist
	}
}
