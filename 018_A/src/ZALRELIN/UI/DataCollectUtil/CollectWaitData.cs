namespace ZALRELIN.UI.DataCollectUtil
{
    using System.Collections.Generic;

    /// <summary>
    /// A record waiting in UsageCollector's queue: its name and the data that fill it. HasDone marks it as
    /// taken by a queue run.
    /// </summary>
    public class CollectWaitData
    {
        public bool HasDone { get; set; }

        public string CollectNode { get; set; }

        public List<CollectDataBase> CollectDatas { get; set; }
    }
}
