using System;
using System.IO;
using Xunit;
using ZALRELIN.Device.Base;

namespace Tests.Part012
{
    public class NotesDBTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part012-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        // A phone of version 9 without a notes database gets a new, empty one that the notes
        // queries can read.
        [Fact]
        public void ANewNotesDatabaseHoldsTheNotesTables()
        {
            using (INotesDB db = NotesDB.GetDB(Path.Combine(dir, "NoteStore.sqlite"), new Version(9, 3), true))
            {
                Assert.True(db.Exists);
                Assert.Equal(0, db.GetNotesCount());
                Assert.Empty(db.GetItems());
            }
        }

        // A note of a version 8 database is read with its body, as text without the HTML tags.
        [Fact]
        public void ANoteIsReadWithItsBody()
        {
            string path = Path.Combine(dir, "notes.sqlite");
            using (NotesDB.GetDB(path, new Version(8, 4), true)) { }
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO ZNOTE (Z_PK, ZTITLE) VALUES (1, 'Shopping');"
                        + "INSERT INTO ZNOTEBODY (Z_PK, ZOWNER, ZCONTENT) VALUES (1, 1, '<div>Shopping<br>milk &amp; bread</div>');";
                    command.ExecuteNonQuery();
                }
            }
            using (INotesDB db = NotesDB.GetDB(path, new Version(8, 4)))
            {
                BaseNoteRecord note = Assert.Single(db.GetItems());
                Assert.Equal("Shopping", note.title);
                Assert.Equal("Shopping\nmilk & bread", note.content);
            }
        }
    }
}
