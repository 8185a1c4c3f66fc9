namespace MobileTrans
{
    /// <summary>
    /// 操作进度阶段
    /// </summary>
    public enum StepStates
    {
        /// <summary>
        /// Stages of a single transfer operation, from idle to a final outcome.
        /// </summary>
        Normal,//正常，未进行操作
        Loading,//正在读取
        Loaded,//已完成读取
        Start,  //开始传输
        Synchron,//传输中
        Finish,//传输结束
        Failed,//传输失败
    }
}
