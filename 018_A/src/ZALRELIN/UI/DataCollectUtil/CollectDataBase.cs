namespace ZALRELIN.UI.DataCollectUtil
{
    using System.Collections.Generic;

    /// <summary>
    /// The pairs of one usage record, in the order they were appended. Subclasses add their own
    /// public members. Datas is a field, so UsageCollector.FillNode, which reads public properties, does not
    /// take it for one; it writes the pairs after the properties.
    /// </summary>
    public class CollectDataBase
    {
        public List<KeyValuePair<string, string>> Datas = new List<KeyValuePair<string, string>>();

        public CollectDataBase()
        {
        }

        public CollectDataBase(string name)
        {
        }

        public CollectDataBase Append(string key, string value)
        {
            this.Datas.Add(new KeyValuePair<string, string>(key, value));
            return this;
        }
    }
}
