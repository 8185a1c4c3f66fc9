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
    }
}
