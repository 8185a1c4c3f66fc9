namespace ZALRELIN.UI.DataCollectUtil
{
    /// <summary>
    /// The labels ISD keeps one logger for. No file names a label.
    /// </summary>
    public enum LogLabel
    {
    }
}
