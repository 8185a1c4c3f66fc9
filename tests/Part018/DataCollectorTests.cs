using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using A;
using Xunit;
using ZALRELIN.UI.DataCollectUtil;

namespace Tests.Part018
{
    public class DataCollectorTests
    {
        private class AlbumInfo : CollectDataBase
        {
            public string[] Albums { get; set; }
            public int[] Missing { get; set; }
            public string Note { get; set; }
        }

        [Fact]
        public void Record_has_a_row_per_array_property_then_the_appended_pairs()
        {
            AlbumInfo data = new AlbumInfo { Albums = new[] { "Camera", null, "Saved" } };
            data.Append("Device_Platform", "iOS").Append("Duration", "12");
            CollectRecord node = new CollectRecord("Backup");
            typeof(UsageCollector).GetMethod("FillNode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { node, data });
            // Null elements and the null scalar are left out; the null array still gives a row.
            Assert.Equal("<Backup><row><Albums>Camera</Albums><Albums>Saved</Albums></row><row />"
                + "<Device_Platform>iOS</Device_Platform><Duration>12</Duration></Backup>", node.ToXml());
        }

        [Fact]
        public void Dictionary_records_queue_newest_first_and_a_null_value_queues_nothing()
        {
            IList<CollectWaitData> queue = (IList<CollectWaitData>) typeof(UsageCollector)
                .GetField("waitQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            UsageCollector.Enqueue("Part018.First", new Hashtable { { "a", "1" } });
            UsageCollector.Enqueue("Part018.Second", new Hashtable { { "b", 2 } });
            CollectWaitData first = Queued(queue, "Part018.First");
            CollectWaitData second = Queued(queue, "Part018.Second");
            Assert.True(queue.IndexOf(second) < queue.IndexOf(first));
            Assert.Equal(new KeyValuePair<string, string>("b", "2"), second.CollectDatas[0].Datas[0]);

            Assert.Throws<NullReferenceException>(() => UsageCollector.Enqueue("Part018.Bad", new Hashtable { { "c", null } }));
            Assert.Null(Queued(queue, "Part018.Bad"));
        }

        private static CollectWaitData Queued(IList<CollectWaitData> queue, string name)
        {
            foreach (CollectWaitData data in queue)
            {
                if (data.CollectNode == name)
                {
                    return data;
                }
            }
            return null;
        }
    }
}
