namespace ZALRELIN.Device
{
    /// <summary>
    /// 定义从源对象复制值到目标对象的接口。
    /// </summary>
    public interface IMobileAssignable
    {
        /// <summary>
        /// 从给定对象复制值。
        /// </summary>
        /// <param name="source">源对象。</param>
        void Assign(object source);
    }
}
