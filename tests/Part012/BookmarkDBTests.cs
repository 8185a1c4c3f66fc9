using System;
using System.IO;
using System.Linq;
using System.Data.SQLite;
using Xunit;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace Tests.Part012
{
    public class BookmarkDBTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part012-" + Guid.NewGuid().ToString("N"));

        public BookmarkDBTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private class Bookmark : BaseBookmark<BaseBookmarkRecord>
        {
            public Bookmark(BaseBookmarkRecord record) : base(record) { }
        }

        // The phone's bookmarks: a root, a folder (2) holding a bookmark (3) and a subfolder (4)
        // with one more bookmark (5), and a bookmark (6) outside the folder.
        private string MakeDb()
        {
            string path = Path.Combine(dir, "Bookmarks.db");
            using (var helper = new SqliteHelper(path, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc))
            {
                helper.ExecuteNonQuery("create table bookmarks (id integer primary key, parent int, title text, url text, num_children int, external_uuid text, type int)");
                helper.ExecuteNonQuery("create table bookmark_title_words (id int)");
                helper.ExecuteNonQuery("create table folder_ancestors (id int)");
                helper.ExecuteNonQuery("insert into bookmarks values (1, null, 'Root', null, 2, 'r', 1), (2, 1, 'News', null, 2, 'f', 1), "
                    + "(3, 2, 'Paper', 'http://paper', 0, 'a', 0), (4, 2, 'Local', null, 1, 'g', 1), (5, 4, 'Town', 'http://town', 0, 'b', 0), "
                    + "(6, 1, 'Mail', 'http://mail', 0, 'c', 0)");
            }
            return path;
        }

        [Fact]
        public void ReadsBookmarksAndDeletesAFolderWithEverythingBelowIt()
        {
            using (var db = new BookmarkDB(new Version(9, 0), MakeDb()))
            {
                var items = db.GetItems();
                Assert.Equal(5, items.Count);
                var paper = items.Single(r => r.id == 3);
                Assert.Equal(2, paper.parentid);
                Assert.Equal("http://paper", paper.url);
                Assert.Equal("a", paper.syncId);
                Assert.Equal(BookmarkType.Folder, items.Single(r => r.id == 2).type);
                Assert.Equal(3, db.GetBookmarksCount());

                var folder = new Bookmark(items.Single(r => r.id == 2));
                Assert.Equal(4, db.DeleteCallItem(folder));
                var left = db.GetItems().Select(r => r.id).ToList();
                Assert.DoesNotContain(2, left);
                Assert.DoesNotContain(3, left);
                Assert.DoesNotContain(5, left);
                Assert.Contains(6, left);
            }
        }
    }
}
