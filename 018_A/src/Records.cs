namespace A
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Net;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// One row of a record: the entries of one array property, in order. A key may repeat.
    /// </summary>
    public class CollectRow
    {
        internal readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public void Add(string key, string value)
        {
            entries.Add(new KeyValuePair<string, string>(key, value));
        }
    }

    /// <summary>
    /// A usage record: its name, then its pairs and rows in the order they were added. A row is
    /// made by NewRow() and belongs to the record once it is added by Add(row). ToXml() writes the record as
    /// XML, one element per pair, named after the key.
    /// </summary>
    public class CollectRecord
    {
        private readonly string name;
        private readonly List<object> items = new List<object>();

        public CollectRecord(string name)
        {
            this.name = name;
        }

        public void Add(string key, string value)
        {
            items.Add(new KeyValuePair<string, string>(key, value));
        }

        public CollectRow NewRow()
        {
            return new CollectRow();
        }

        public void Add(CollectRow row)
        {
            items.Add(row);
        }

        public string ToXml()
        {
            XElement record = new XElement(XmlConvert.EncodeLocalName(name));
            foreach (object item in items)
            {
                CollectRow row = item as CollectRow;
                if (row == null)
                {
                    record.Add(Entry((KeyValuePair<string, string>) item));
                    continue;
                }
                XElement rowElement = new XElement("row");
                foreach (KeyValuePair<string, string> entry in row.entries)
                {
                    rowElement.Add(Entry(entry));
                }
                record.Add(rowElement);
            }
            return record.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Entry(KeyValuePair<string, string> pair)
        {
            return new XElement(XmlConvert.EncodeLocalName(pair.Key), pair.Value);
        }
    }

    /// <summary>
    /// Sends a record to the usage collection service. The service's address is the
    /// DataCollectorUrl setting of the program's configuration; without it nothing is sent.
    /// </summary>
    internal static class CollectService
    {
        internal static string Url
        {
            get { return ConfigurationManager.AppSettings["DataCollectorUrl"]; }
        }

        internal static void Send(string name, CollectRecord node)
        {
            string url = Url;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                client.QueryString["name"] = name;
                client.UploadString(url, node.ToXml());
            }
        }
    }

    /// <summary>
    /// Uploads a file to the usage collection service at CollectService.Url; without the setting nothing is
    /// sent.
    /// </summary>
    internal class CollectFileUpload
    {
        private string path;

        internal void SetPath(string path)
        {
            this.path = path;
        }

        internal void Upload()
        {
            string url = CollectService.Url;
            if (string.IsNullOrEmpty(url) || path == null)
            {
                return;
            }
            using (WebClient client = new WebClient())
            {
                client.UploadFile(url, path);
            }
        }
    }
}
