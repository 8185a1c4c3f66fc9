namespace ZALRELIN.UI.DataCollectUtil
{
    using A;

    /// <summary>
    /// What the device code calls to collect usage data: WAFCollectData queues the record, to be
    /// sent by a pool thread; SubmitDataCollector builds and sends it at once (used as the
    /// program exits).
    /// </summary>
    public static class DataCollectorHelper
    {
        public static void WAFCollectData(string name, CollectDataBase data)
        {
            UsageCollector.Enqueue(name, data);
        }

        public static bool SubmitDataCollector(string name, CollectDataBase data)
        {
            return UsageCollector.Submit(name, data);
        }
    }
}
