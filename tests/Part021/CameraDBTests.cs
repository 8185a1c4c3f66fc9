using System;
using System.Data.SQLite;
using System.IO;
using Xunit;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.IOS.Protocols;

namespace Tests.Part021
{
    /// <summary>
    /// Camera-roll reads on a photo library database the test makes.
    /// </summary>
    public class CameraDBTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "part021-" + Guid.NewGuid().ToString("N") + ".sqlite");

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            File.Delete(path);
        }

        private void MakeLibrary()
        {
            using (SqliteHelper db = new SqliteHelper(path))
            {
                db.ExecuteNonQuery("create table Z_PRIMARYKEY (Z_ENT integer, Z_NAME text, Z_SUPER integer, Z_MAX integer)");
                db.ExecuteNonQuery("insert into Z_PRIMARYKEY values (1, 'Asset', 34, 9), (2, 'FaceAlbum', 27, 1), (3, 'Album', 5, 1)");
                db.ExecuteNonQuery("create table Z_METADATA (Z_VERSION integer, Z_UUID text)");
                db.ExecuteNonQuery("insert into Z_METADATA values (1, 'REBUILD-1')");
                db.ExecuteNonQuery("create table ZGENERICASSET (Z_PK integer primary key, ZUUID text, ZKIND integer, ZDIRECTORY text, ZFILENAME text, ZTHUMBNAILINDEX integer, ZDATECREATED real, ZMODIFICATIONDATE real, ZSAVEDASSETTYPE integer, ZCOMPLETE integer, ZLOCATIONDATA blob, ZDURATION real, ZTITLE text, ZADDEDDATE real, ZTRASHEDSTATE integer)");
                db.ExecuteNonQuery("create table ZADDITIONALASSETATTRIBUTES (ZASSET integer, ZORIGINALFILESIZE integer, ZORIGINALWIDTH integer, ZORIGINALHEIGHT integer, ZORIGINALFILENAME text)");
                db.ExecuteNonQuery("create table Z_27ASSETS (Z_27ALBUMS integer, Z_34ASSETS integer)");
                db.ExecuteNonQuery("insert into ZGENERICASSET values (1, '0A1B2C3D-0000-0000-0000-000000000001', 0, 'DCIM/100APPLE', 'IMG_0001.JPG', 0, 100, 200, 3, 1, null, 0, 'one', 50, 0)");
                db.ExecuteNonQuery("insert into ZGENERICASSET values (2, '0A1B2C3D-0000-0000-0000-000000000002', 1, 'DCIM/101APPLE', 'IMG_0002.MOV', 1, 300, 400, 3, 1, null, 5.5, 'two', 60, 1)");
                db.ExecuteNonQuery("insert into ZGENERICASSET values (3, '0A1B2C3D-0000-0000-0000-000000000003', 0, 'PhotoStreamsData', 'x.JPG', 2, 500, 500, 2, 1, null, 0, null, 70, 0)");
                db.ExecuteNonQuery("insert into ZADDITIONALASSETATTRIBUTES values (1, 1234, 640, 480, 'orig1.jpg'), (2, 5678, 1920, 1080, 'orig2.mov')");
                db.ExecuteNonQuery("insert into Z_27ASSETS values (1, 1), (1, 2)");
            }
        }

        [Fact]
        public void CameraRollPhotosNewestFirstWithTheirAttributes()
        {
            MakeLibrary();
            using (CameraDB db = new CameraDB(new Version(9, 0), path))
            {
                Assert.True(db.Exists);
                Assert.Equal("REBUILD-1", db.GetRebuildUuid());
                Assert.Equal(2, db.GetCameraPhotosCount());
                var photos = db.QueryCameraPhotos();
                Assert.Equal(2, photos.Count);
                Assert.Equal("IMG_0002.MOV", photos[0].filename);
                Assert.Equal(CameraDB.AssetKind.Video, photos[0].kind);
                Assert.Equal(5678, photos[0].filesize);
                Assert.Equal(1, photos[0].trashed);
                Assert.Equal("two", photos[0].title);
                Assert.Equal(new DateTime(2001, 1, 1, 0, 5, 0), photos[0].TimeCreated.ToUniversalTime());
                Assert.Equal(new[] { "DCIM/100APPLE", "DCIM/101APPLE" }, db.QueryCameraFolders());
            }
        }

        [Fact]
        public void BeforeVersion8TitleAndAddedDateAreNotRead()
        {
            MakeLibrary();
            using (CameraDB db = new CameraDB(new Version(7, 1), path))
            {
                var photos = db.QueryCameraPhotos();
                Assert.Null(photos[0].title);
                Assert.Equal(0, photos[0].trashed);
            }
        }

        [Fact]
        public void UuidValuesOfEachStoredForm()
        {
            Guid id = new Guid("0a1b2c3d-0000-0000-0000-000000000001");
            Assert.Equal(id, CameraDB.GuidFrom("0a1b2c3d-0000-0000-0000-000000000001"));
            Assert.Equal(id, CameraDB.GuidFrom(new byte[] { 0x0A, 0x1B, 0x2C, 0x3D, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 }));
            Assert.Equal(Guid.Empty, CameraDB.GuidFrom(5));
            Assert.Equal("0A1B2C3D-0000-0000-0000-000000000001", CameraDB.ValueToGuidString(id));
        }
    }
}
