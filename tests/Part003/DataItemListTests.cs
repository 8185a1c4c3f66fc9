using Xunit;
using ZALRELIN.Device;

namespace Tests.Part003
{
    public class DataItemListTests
    {
        class Row : DataRecord
        {
            public string Name;
        }

        class Item : DataItem<Row>
        {
        }

        [Fact]
        public void CommitKeepsAddedRowsAndDropsDeletedOnes()
        {
            var list = new DataItemList<Item, IDataItem>();
            var kept = new Item();
            var dropped = new Item();
            list.Add(kept);
            list.Add(dropped);
            Assert.Equal(DataItemState.Added, kept.ItemState);

            list.AcceptChanges();
            Assert.Equal(DataItemState.Unchanged, kept.ItemState);

            dropped.Delete();
            Assert.Equal(DataItemState.Deleted, dropped.ItemState);
            Assert.True(list.Modified);
            list.AcceptChanges();
            Assert.Equal(1, list.Count);
            Assert.False(list.Modified);
        }

        [Fact]
        public void RejectingTheDeleteOfAnEditedRowBringsBackItsCommittedValues()
        {
            var list = new DataItemList<Item, IDataItem>();
            var item = new Item();
            item.Record.Name = "Ann";
            list.Add(item);
            list.AcceptChanges();

            item.BeginEdit();
            item.Record.Name = "Bea";
            item.EndEdit();
            item.Delete();
            item.RejectChanges();
            Assert.Equal(DataItemState.Unchanged, item.ItemState);
            Assert.Equal("Ann", item.Record.Name);
        }

        [Fact]
        public void RejectingAnAddedRowRemovesIt()
        {
            var list = new DataItemList<Item, IDataItem>();
            list.Add(new Item());

            list.RejectChanges();
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void AssigningThroughTheIndexerAddsTheNewRowAndDeletesTheOldOne()
        {
            var list = new DataItemList<Item, IDataItem>();
            var old = new Item();
            list.Add(old);
            list.AcceptChanges();

            var replacement = new Item();
            list[0] = replacement;
            Assert.Equal(DataItemState.Added, replacement.ItemState);
            Assert.Equal(DataItemState.Deleted, old.ItemState);
            list.AcceptChanges();
            Assert.Equal(1, list.Count);
            Assert.Same(replacement, list[0]);
        }
    }
}
