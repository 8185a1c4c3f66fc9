namespace ZALRELIN.UI.DataCollectUtil
{
    /// <summary>
    /// The labels CollectLog keeps one logger for. No file names a label.
    /// </summary>
    public enum LogLabel
    {
    }
}
