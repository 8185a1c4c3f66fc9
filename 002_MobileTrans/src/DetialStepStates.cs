namespace MobileTrans
{
    /// <summary>
    /// 详细操作进度阶段
    /// </summary>
    public enum DetialStepStates
    {
        /// <summary>
        /// Side comments give the generic, backup and restore wording of each stage; some stages
        /// have none.
        /// </summary>
        Normal,         //空闲                                   //备份           //恢复
        Loading,//正在读取数据                                                    //正在读取备份数据
        Start,  //开始                                             //开始准备   //开始准备
        Converting,//正在转换                                                    //正在转换数据
        Uploading,//正在发送                                                      //正在发送数据
        Failed,//发送失败                                                        //发送失败
        Cancelled,//取消                                     //取消备份              //取消恢复
        /// <summary>
        /// Finish, Failed and Cancelled end the run; the other values mark it in progress.
        /// </summary>
        Finish,//                                 //备份成功             //恢复成功
    }
}
