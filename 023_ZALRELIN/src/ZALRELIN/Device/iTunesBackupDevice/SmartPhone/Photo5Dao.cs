/*
 * Reads and edits a photo library SQLite database at a given path: asset counts and sizes, albums,
 * photos, album membership and the Z_PRIMARYKEY counters. Most operations come in pairs, where one
 * opens and disposes its own SqliteHelper and the other runs on a helper the caller passes, so
 * several steps can share one connection. osVersion picks both the album-to-asset link table and
 * how ZUUID is stored: a 16-byte blob below Ios8Major, and dashed hex text from Ios8Major on, with
 * ConvertUid and HexUidToByte converting between the two. Rows come back through ParsePhoto and
 * ParseAlbum, which map kind and saved asset type onto AlbumCategory, and albumType then filters
 * what the counts and GetAlbums report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SqliteParameter = System.Data.SQLite.SQLiteParameter;
using SqliteException = System.Data.SQLite.SQLiteException;
using SQLiteDateFormats = System.Data.SQLite.SQLiteDateFormats;
using DORLAVIO.Localization;
using ZALRELIN.Device.iTunesBackupDevice.Utility;
using ZALRELIN.Common.Data;
using System.IO;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    /// <summary>
    /// Holds no open connection. Its state is the database path, the device OS version and the
    /// album category filter, all set once in the constructor and read by every query that depends
    /// on them.
    /// </summary>
    public class Photo5Dao : IPhotoDao
    {
        /// <summary>
        /// Id of the synthetic photo library album, which has no ZGENERICALBUM row. GetAlbum,
        /// ContainAlbum and GetPhotos test for it before touching the album table. ParseAlbum also
        /// uses it as the key photo id when a row has none.
        /// </summary>
        private const int PHOTOLIB_ID = -1;
        /// <summary>
        /// Category filter, tested both as an exact value (GetPhotoCount, GetPhotoSize) and as a
        /// set of flags combined with &amp; (GetAlbums).
        /// </summary>
        private AlbumCategory albumType;

        #region sql string

        /// <summary>
        /// count(*) always returns exactly one row, even when no asset has the requested type, so
        /// the count comes back as 0 rather than as an empty table.
        /// </summary>
        private const string selectPhotoCountSql = "select count(*) as count from [ZGENERICASSET]" +
                                                                " where [ZSAVEDASSETTYPE] = @assettype";
        /// <summary>
        /// The left join starts from ZADDITIONALASSETATTRIBUTES, so only assets that have an
        /// attributes row add to the sum. sum() over no rows yields NULL, which is why GetPhotoSize
        /// checks for DBNull.
        /// </summary>
        private const string selectPhotoSizeSql = "select sum(ZORIGINALFILESIZE) as size from [ZADDITIONALASSETATTRIBUTES]" +
                                                                " left join [ZGENERICASSET]" +
                                                                " on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]" +
                                                                " where [ZGENERICASSET].[ZSAVEDASSETTYPE] = @assettype";

        // SELECT
        private const string selectAlbumFieldsSql = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title], " +
                                                                    " [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] ";

        /// <summary>
        /// Unfiltered album list. GetAlbums does all the category filtering in C# after ParseAlbum
        /// has classified each row.
        /// </summary>
        private const string selectAlbumsSql = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title], " +
                                                                    " [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] " +
                                                                    " from [ZGENERICALBUM] ";

        /// <summary>
        /// Also used by ContainAlbum as an existence check, where only the number of rows returned
        /// matters.
        /// </summary>
        private const string selectAlbumByIdSql = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title], " +
                                                                    " [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] " +
                                                                    "from [ZGENERICALBUM] " +
                                                                    " where [Z_PK] = @id " + 
                                                                    " order by [ZUUID] ";

        /// <summary>
        /// Same query as selectPhotoCountSql under a different parameter name; GetLibAlbum binds it
        /// to the PhotoStream asset type.
        /// </summary>
        private const string selectLibPhotoCountSql = "select count(*) as count from [ZGENERICASSET]" +
                                                                " where [ZSAVEDASSETTYPE] = @kind";

        private const string selectPhotoFieldsSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                         "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                         "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                         " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] ";

        private const string selectPhotoTableSql = "from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES]" + 
                                                                        " on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]";

        /// <summary>
        /// ROUND makes the two date columns come back as floating-point values, which ParsePhoto
        /// then casts to double and truncates to long before converting. Every photo query here
        /// returns the same aliased columns, because ParsePhoto reads them by name.
        /// </summary>
        private const string selectPhotosSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                         "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                         "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                         " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                         " from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES]" +
                                                                        " on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]";

        // INSERT
        private const string insertPhotoSql = "insert into [ZGENERICASSET] ([Z_PK], [ZSAVEDASSETTYPE], [ZKIND], [ZTHUMBNAILINDEX], [ZMODIFICATIONDATE], [ZDATECREATED], [ZSORTTOKEN], [ZCOMPLETE], " +
                                                                            " [ZUUID]) values (@id, @savedassetype, @kind, @thumbnailindex, @modifydate, @createdate, @sorttoken, @complete, @uid)";
        private const string insertAlbumSql = "insert into [ZGENERICALBUM] ([Z_PK],[ZKIND],[ZCACHEDCOUNT],[ZTITLE],[ZUUID]) values (@id, @kind, @photocount, @title, @uid )";
        /// <summary>
        /// Each of the four fixed link-table inserts names the table and columns for one OS major;
        /// the 5x, 6x, 7x and 8x suffixes match the Ios5Major to Ios8Major branches that select
        /// them.
        /// </summary>
        private const string insertAlbumPhoto5xSql = "insert into [Z_6ASSETS] ([Z_6ALBUMS],[Z_11ASSETS]) values (@albumid, @photoid)";
        private const string insertAlbumPhoto6xSql = "insert into [Z_8ASSETS] ([Z_8ALBUMS],[Z_14ASSETS]) values (@albumid, @photoid)";
        private const string insertAlbumPhoto7xSql = "insert into [Z_11ASSETS] ([Z_11ALBUMS],[Z_17ASSETS]) values (@albumid, @photoid)";
        private const string insertAlbumPhoto8xSql = "insert into [Z_16ASSETS] ([Z_16ALBUMS],[Z_23ASSETS]) values (@albumid, @photoid)";
        /// <summary>
        /// Template for any other OS major. {0} and {1} are filled with CheckValue results for the
        /// FaceAlbum and Asset Z_PRIMARYKEY rows. For example, super values 16 and 23 give
        /// Z_16ASSETS with the columns Z_16ALBUMS and Z_23ASSETS.
        /// </summary>
        private const string insertAlbumPhotoFutureSql = "insert into [Z_{0}ASSETS] ([Z_{0}ALBUMS],[Z_{1}ASSETS]) values (@albumid, @photoid)";

        // DELETE
        private const string deletePhotoSql = "delete from [ZGENERICASSET] where [Z_PK] = @id";

        /// <summary>
        /// Removes every album link for one photo. DeletePhoto runs it before deleting the asset
        /// row, inside the same transaction.
        /// </summary>
        private const string clearPhotoFromAlbum5xSql = "delete from [Z_6ASSETS] where [Z_6ASSETS].[Z_11ASSETS] = @id";
        private const string clearPhotoFromAlbum6xSql = "delete from [Z_8ASSETS] where [Z_8ASSETS].[Z_14ASSETS] = @id";
        private const string clearPhotoFromAlbum7xSql = "delete from [Z_11ASSETS] where [Z_11ASSETS].[Z_17ASSETS] = @id";
        private const string clearPhotoFromAlbum8xSql = "delete from [Z_16ASSETS] where [Z_16ASSETS].[Z_23ASSETS] = @id";
        /// <summary>
        /// Template counterpart of the clear statements, with the same {0} and {1} meaning as
        /// insertAlbumPhotoFutureSql.
        /// </summary>
        private const string clearPhotoFromAlbumFutureSql = "delete from [Z_{0}ASSETS] where [Z_{1}ASSETS] = @id";


        /// <summary>
        /// Unlike the clear statements, this matches both the photo id and the album id, so only
        /// one album's link is removed.
        /// </summary>
        private const string removePhotoFromAlbum5xSql = "delete from [Z_6ASSETS] where [Z_6ASSETS].[Z_11ASSETS] = @photoid and [Z_6ASSETS].[Z_6ALBUMS] = @albumid";
        private const string removePhotoFromAlbum6xSql = "delete from [Z_8ASSETS] where [Z_8ASSETS].[Z_14ASSETS] = @photoid and [Z_8ASSETS].[Z_8ALBUMS] = @albumid";
        private const string removePhotoFromAlbum7xSql = "delete from [Z_11ASSETS] where [Z_11ASSETS].[Z_17ASSETS] = @photoid and [Z_11ASSETS].[Z_11ALBUMS] = @albumid";
        private const string removePhotoFromAlbum8xSql = "delete from [Z_16ASSETS] where [Z_16ASSETS].[Z_23ASSETS] = @photoid and [Z_16ASSETS].[Z_16ALBUMS] = @albumid";
        /// <summary>
        /// Template form: {0} names the link table and album column, and {1} names the asset
        /// column.
        /// </summary>
        private const string removePhotoFromAlbumFutureSql = "delete from [Z_{0}ASSETS] where [Z_{1}ASSETS] = @photoid and [Z_{0}ALBUMS] = @albumid";
        private const string deleteAlbumSql = "delete from [ZGENERICALBUM] where [ZGENERICALBUM].[Z_PK] = @id";
        private const string selectAlbumPhotos5xSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," +
                                                                                                "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                                                "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                                                " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete],[ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                                            " from [ZGENERICASSET] " +
                                                                                            " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                                            " left join [Z_6ASSETS] on [Z_6ASSETS].[Z_11ASSETS] = [ZGENERICASSET].[Z_PK] " +
                                                                                            " where [Z_6ASSETS].[Z_6ALBUMS] = @id order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";

        private const string selectAlbumPhotos6xSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," +
                                                                                                "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                                                "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                                                " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete],[ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                                            " from [ZGENERICASSET] " +
                                                                                           " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                                            " left join [Z_8ASSETS] on [Z_8ASSETS].[Z_14ASSETS] = [ZGENERICASSET].[Z_PK] " +
                                                                                            " where [Z_8ASSETS].[Z_8ALBUMS] = @id order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";

        private const string selectAlbumPhotos7xSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," +
                                                                                                "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                                                "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                                                " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete],[ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                                            " from [ZGENERICASSET] " +
                                                                                            " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                                            " left join [Z_11ASSETS] on [Z_11ASSETS].[Z_17ASSETS] = [ZGENERICASSET].[Z_PK] " +
                                                                                            " where [Z_11ASSETS].[Z_11ALBUMS] = @id order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";

        private const string selectAlbumPhotos8xSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," +
                                                                                                "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                                                "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                                                " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete],[ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                                            " from [ZGENERICASSET] " +
                                                                                            " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                                            " left join [Z_16ASSETS] on [Z_16ASSETS].[Z_23ASSETS] = [ZGENERICASSET].[Z_PK] " +
                                                                                            " where [Z_16ASSETS].[Z_16ALBUMS] = @id order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";

        /// <summary>
        /// The link table gets the alias assets, so the {0} and {1} placeholders appear once per
        /// column and string.Format fills the table and column names before execution.
        /// </summary>
        private const string selectAlbumPhotosFutureSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," +
                                                                                                "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                                                "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                                                " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete],[ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                                            " from [ZGENERICASSET] " +
                                                                                            " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                                            " left join [Z_{0}ASSETS] as assets on assets.Z_{1}ASSETS = [ZGENERICASSET].[Z_PK] " +
                                                                                            " where assets.Z_{0}ALBUMS = @id order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";

        /// <summary>
        /// Library contents, meaning assets of the fixed saved asset type written into this query,
        /// ordered by ZSORTTOKEN. GetPhotos uses it when the album id is PHOTOLIB_ID.
        /// </summary>
        private const string selectLibPhotosSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                      "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                       "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                       " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                         " from [ZGENERICASSET] " +
                                                                         " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                       " where [ZSAVEDASSETTYPE] = 256 order by [ZGENERICASSET].[ZSORTTOKEN] ASC";

        /// <summary>
        /// Filters by any saved asset type the caller passes, and orders by ZUUID rather than by
        /// sort token.
        /// </summary>
        private const string selectAssetTypedPhotosSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                      "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                       "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                       " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                         " from [ZGENERICASSET] " +
                                                                         " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                       " where [ZSAVEDASSETTYPE] = @saveassettype order by [ZUUID] ";

        /// <summary>
        /// Used both to load one photo and, in ContainPhoto, to test whether one exists.
        /// </summary>
        private const string selectPhotoByIdSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                  "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                   "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                   " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                     " from [ZGENERICASSET] " +
                                                                     " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]" +
                                                                    "where [ZGENERICASSET].[Z_PK] = @id";
        private const string selectPhotoByZUUIDSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                  "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                   "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                   " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
                                                                     " from [ZGENERICASSET] " +
                                                                     " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]" +
                                                                    "where [ZUUID] = @id";

        /// <summary>
        /// Same uid binding rule as selectPhotoByZUUIDSql; GetAlbum(byte[]) converts to text from
        /// Ios8Major on.
        /// </summary>
        private const string selectAlbumByZUUIDSql = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title], " +
                                                                    " [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] " +
                                                                    "from [ZGENERICALBUM] " +
                                                                    " where [ZUUID] = @id " + 
                                                                    " order by [ZUUID] ";

        /// <summary>
        /// Uses SQLite's bare-column rule for a single max() aggregate: the other selected columns
        /// come from the row that holds the largest ZUUID among assets of the fixed type.
        /// CreateLibNewGuid relies on this to read that row's uid.
        /// </summary>
        private const string selectMaxUidLibPhotoSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                             "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                              "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                              " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] , max([ZUUID]) " +
                                                                                " from [ZGENERICASSET] " +
                                                                                " left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] " +
                                                                              " where [ZGENERICASSET].[ZSAVEDASSETTYPE] = 256";

        /// <summary>
        /// Same bare-column pattern keyed on the largest Z_PK over all assets.
        /// </summary>
        private const string selectMaxPhotoSql = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir]," + 
                                                                   "[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated]," +
                                                                    "ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed], " +
                                                                    " [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] , max([ZGENERICASSET].[Z_PK]) " +
                                                                     " from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES]" +
                                                                    " on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]";

        // PRIMARYKEY
        private const string selectPrimaryKeyFieldsSql = "select [Z_PRIMARYKEY].[Z_ENT] as id, [Z_PRIMARYKEY].[Z_NAME] as name, [Z_PRIMARYKEY].[Z_MAX] as max,[Z_PRIMARYKEY].[Z_SUPER] as super " +
                                                                               " from [Z_PRIMARYKEY] ";
        /// <summary>
        /// Looks up one Z_PRIMARYKEY row by Z_NAME. The callers pass GenericAlbum, FaceAlbum and
        /// Asset.
        /// </summary>
        private const string selectPrimaryKeyByNameSql = "select [Z_PRIMARYKEY].[Z_ENT] as id, [Z_PRIMARYKEY].[Z_NAME] as name, [Z_PRIMARYKEY].[Z_MAX] as max,[Z_PRIMARYKEY].[Z_SUPER] as super " +
                                                                                " from [Z_PRIMARYKEY] where [Z_PRIMARYKEY].[Z_NAME] = @name";

        /// <summary>
        /// Writes all four columns back by Z_ENT, so any field the caller leaves unchanged is
        /// stored again as it was read.
        /// </summary>
        private const string updatePrimaryKeyByIdSql = "update [Z_PRIMARYKEY] set [Z_NAME] = @name,[Z_MAX] = @max, [Z_SUPER] = @super where [Z_PRIMARYKEY].[Z_ENT] = @id";

        /// <summary>
        /// Returns the album row with the largest ZUUID among albums of the given kind. With no
        /// match it still returns one row of NULLs, as any aggregate without GROUP BY does.
        /// </summary>
        private const string selectMaxUidKindAlbumSql = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title], " +
                                                                                " [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] , max([ZUUID]) from [ZGENERICALBUM] where [ZGENERICALBUM].[ZKIND] = @kind";


        /// <summary>
        /// Bare-column max over Z_PK, returning the album row with the highest primary key.
        /// </summary>
        private const string selectMaxAlbumSql = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title], " +
                                                                    " [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] , max([Z_PK])  from [ZGENERICALBUM] ";

        /// <summary>
        /// Sets ZCOMPLETE on one asset by primary key.
        /// </summary>
        private const string updatePhotoCompleteSql = "update  [ZGENERICASSET] set [ZCOMPLETE] = @complete " +
                                                                        " where [ZGENERICASSET].[Z_PK] = @id";
        /// <summary>
        /// Renames one album by primary key. EditAlbum runs it as a one-statement transaction.
        /// </summary>
        private const string updateAlbumTitleSql = "update  [ZGENERICALBUM] set [ZTITLE] = @title " +
                                                                        " where [ZGENERICALBUM].[Z_PK] = @id";

        #endregion

        /// <summary>
        /// Path of the SQLite file; each GetSqliteHelper call opens it afresh.
        /// </summary>
        private string localPhotoDBPath;
        /// <summary>
        /// Only Major is read. It is compared by equality against Ios5Major to Ios8Major to pick a
        /// link table, and by ordering against Ios8Major to pick the ZUUID format.
        /// </summary>
        private Version osVersion;
        /// <summary>
        /// Fixed uid that CreateLibNewGuid returns when neither a kind-1550 album nor a library
        /// photo supplies a uid to increment.
        /// </summary>
        private readonly Guid LIBPHOTO_STARTUID = new Guid("{00000000-0000-0000-0000-000000000065}");
        /// <summary>
        /// Fixed uid given to the synthetic library album built in GetLibAlbum.
        /// </summary>
        private readonly Guid LIBALBUM_GUID = new Guid("{00000000-0000-0000-0000-000000000064}");

        /// <summary>
        /// Only stores its arguments, so nothing touches the database until the first query.
        /// </summary>
        public Photo5Dao(string photoDBPath, Version osVersion, AlbumCategory albumType)
        {
            this.localPhotoDBPath = photoDBPath;
            this.osVersion = osVersion;
            this.albumType = albumType;
        }

        public string DBPath
        {
            get
            {
                return this.localPhotoDBPath;
            }
        }

        /// <summary>
        /// Returns a new helper on each call, with Ticks date storage and Unspecified DateTimeKind.
        /// The caller owns it and must dispose it, as every using block in this class does.
        /// </summary>
        public SqliteHelper GetSqliteHelper()
        {
            return new SqliteHelper(this.localPhotoDBPath, SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Get All Photos Count Without FrontCover
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool GetPhotoCount(out int count)
        {
            // Self-contained overload: opens a helper, delegates, and disposes the helper when the
            // inner call returns or throws.
            using (SqliteHelper sqliteHelper = GetSqliteHelper())
            {
                return this.GetPhotoCount(out count, sqliteHelper);
            }
        }

        /// <summary>
        /// Returns true with the count when the query yields a row. Because count(*) always yields
        /// one row, the false path is reached only if the helper returns an empty table.
        /// </summary>
        public bool GetPhotoCount(out int count, SqliteHelper sqliteHelper)
        {
            count = 0;
            // The default is PhotoStream. Only albumType exactly equal to Camera switches to
            // CameraRoll, so a combined flag value also counts PhotoStream assets.
            int assettype = (int)AssetType.PhotoStream;

            switch (albumType)
            {
                case AlbumCategory.Camera:
                    assettype = (int)AssetType.CameraRoll;
                    break;
                case AlbumCategory.Library:
                    assettype = (int)AssetType.PhotoStream;
                    break;
                default:
                    break;
            }

            // A failure inside ExecuteDataTable is not caught here, so it reaches the caller.
            DataTable table = sqliteHelper.ExecuteDataTable(selectPhotoCountSql, new SqliteParameter("@assettype", assettype));
            if (table.Rows.Count > 0)
            {
                // Convert.ToInt32 accepts the 64-bit integer that SQLite's count returns.
                count = Convert.ToInt32(table.Rows[0]["count"]);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Opens its own helper for one size query and disposes it afterwards.
        /// </summary>
        public bool GetPhotoSize(out long size)
        {
            using (SqliteHelper sqliteHelper = GetSqliteHelper())
            {
                return this.GetPhotoSize(out size, sqliteHelper);
            }
        }


        /// <summary>
        /// Sums the original file sizes for the asset type chosen the same way as in GetPhotoCount.
        /// </summary>
        public bool GetPhotoSize(out long size, SqliteHelper sqliteHelper)
        {
            size = 0;

            int assettype = (int)AssetType.PhotoStream;

            switch (albumType)
            {
                case AlbumCategory.Camera:
                    assettype = (int)AssetType.CameraRoll;
                    break;
                case AlbumCategory.Library:
                    assettype = (int)AssetType.PhotoStream;
                    break;
                default:
                    break;
            }

            // Only assets with a ZADDITIONALASSETATTRIBUTES row add to the total; see
            // selectPhotoSizeSql.
            DataTable table = sqliteHelper.ExecuteDataTable(selectPhotoSizeSql, new SqliteParameter("@assettype", assettype));
            if (table.Rows.Count > 0)
            {
                // sum() yields NULL when no rows match, and that NULL arrives here as DBNull and
                // is reported as 0.
                if (!(table.Rows[0]["size"] is DBNull))
                {
                    size = Convert.ToInt64(table.Rows[0]["size"]);
                }
                else
                {
                    size = 0;
                }

                return true;
            }
            // Reached only when the table has no rows, in which case size stays 0.
            return true;
        }


        /// <summary>
        /// Get All Albums Info Without Favorite Abum
        /// </summary>
        /// <returns></returns>
        public IAlbumInfo[] GetAlbums()
        {
            using (SqliteHelper sqliteHelper = GetSqliteHelper())
            {
                return this.GetAlbums(sqliteHelper);
            }
        }

        /// <summary>
        /// Get All Photo Albums Info With Camera Photos Album
        /// </summary>
        /// <returns></returns>
        public AlbumInfo5[] GetAlbums(SqliteHelper sqliteHelper)
        {
            // Builds the album list in a fixed order: camera roll album first, then the synthetic
            // library album, then the photo stream album, then ordinary library albums in database
            // order. Any failure in ExecuteDataTable reaches the caller.
            DataTable table = sqliteHelper.ExecuteDataTable(selectAlbumsSql);
            var result = new List<AlbumInfo5>();

            // These hold the special albums until the loop ends, so they can be placed at the
            // front of the list regardless of where they appeared in the table.
            AlbumInfo5 cameraAlbum = null;
            AlbumInfo5 photoStreamAlbum = null;

            // parse 
            
            foreach (DataRow row in table.Rows)
            {
                var album = ParseAlbum(row);
                // Keeps an album only when every flag of its category is also set in albumType.
                // For example, with albumType Camera, a Library album fails because Library &
                // Camera differs from Library.
                if (album != null && ((album.Category & this.albumType) == album.Category))
                {
                    switch (album.Category)
                    {
                        case AlbumCategory.Camera:
                            if (album.Kind == AlbumKind.Real)
                            {
                                // Only the Real camera album is kept, under a localized title.
                                // Virtual Camera albums, which ParseAlbum produces for kind 2,
                                // fall through and are dropped.
                                album.Title = ML.GetText("INF_PhotoCamera", "Camera Roll");
                                cameraAlbum = album;
                            }
                            break;
                        case AlbumCategory.Library:
                            result.Add(album);
                            break;
                        case AlbumCategory.Stream:
                            if (album.Kind == AlbumKind.Real)
                            {
                                album.Title = ML.GetText("INF_PhotoStream", "Photo Stream");
                                photoStreamAlbum = album;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

           
            // The three inserts at index 0 run in the reverse of their final order. Stream goes in
            // first, then the library album pushes it back, and the camera album ends up first.
            // Moving one insert changes what the caller shows at the top.
            if (photoStreamAlbum != null)
            {
                result.Insert(0, photoStreamAlbum);
            }

            // The library album is added whenever albumType includes Library, even when its photo
            // count is 0.
            if ((this.albumType & AlbumCategory.Library) == AlbumCategory.Library)
            {
                AlbumInfo5 libAlbum = this.GetLibAlbum(sqliteHelper);
                result.Insert(0, libAlbum);
            }

            // Inserted last so that it ends up at index 0.
            if (cameraAlbum != null)
            {
                result.Insert(0, cameraAlbum);
            }
            
            return result.ToArray();
        }

        /// <summary>
        /// Get Lib Camera Album
        /// </summary>
        /// <returns></returns>
        private AlbumInfo5 GetLibAlbum(SqliteHelper sqliteHelper)
        {
            // Builds the library album in memory from a count query, since it has no ZGENERICALBUM
            // row.
            string title = ML.GetText("INF_PhotoLibrary", "Photo Library");
            // Counts PhotoStream assets, the same type AddPhoto writes. The parameter is named
            // without the @ prefix used elsewhere.
            var table = sqliteHelper.ExecuteDataTable(selectLibPhotoCountSql, new SqliteParameter("kind", (int)AssetType.PhotoStream));
            var count = 0;
            if (table.Rows.Count > 0)
            {
                var row = table.Rows[0];
                count = Convert.ToInt32(row["count"]);
            }

            // PHOTOLIB_ID serves as both the album id and the key photo id, and LIBALBUM_GUID
            // gives the album a stable uid across calls.
            AlbumInfo5 libAlbum = new AlbumInfo5(PHOTOLIB_ID, AlbumCategory.Library, AlbumKind.Real, title, count, PHOTOLIB_ID, LIBALBUM_GUID.ToByteArray());

            return libAlbum;
        }

        /// <summary>
        /// Get Specific Album Info By Id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="sqliteHelper"></param>
        /// <returns></returns>
        public AlbumInfo5 GetAlbum(int id)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.GetAlbum(id, sqliteHelper);
            }
        }


        public AlbumInfo5 GetAlbum(int id, SqliteHelper sqliteHelper)
        {
            // The synthetic library id is answered without a query, because no album row carries
            // it.
            if (id == PHOTOLIB_ID)
            {
                return this.GetLibAlbum(sqliteHelper);
            }

            // Returns the parsed first row, or null when no album has this Z_PK.
            DataTable table = sqliteHelper.ExecuteDataTable(selectAlbumByIdSql, new SqliteParameter("@id", id));
            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                AlbumInfo5 album = this.ParseAlbum(row);
                return album;
            }

            return null;
        }


        /// <summary>
        /// Get Specific Album Info By Id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="sqliteHelper"></param>
        /// <returns></returns>
        public AlbumInfo5 GetAlbum(byte[] id)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.GetAlbum(id, sqliteHelper);
            }
        }


        public AlbumInfo5 GetAlbum(byte[] id, SqliteHelper sqliteHelper)
        {
            DataTable table = null;
            try
            {
                // From Ios8Major on, ZUUID holds text, so the bytes are rendered with ConvertUid
                // before binding. Below it the raw bytes are bound as a blob.
                if (this.osVersion.Major >= (int)OsVersion.Ios8Major)
                {
                    // ConvertUid throws for null or non-16-byte input. ArgumentNullException
                    // derives from ArgumentException, so the catch below logs both cases and the
                    // method returns null.
                    table = sqliteHelper.ExecuteDataTable(selectAlbumByZUUIDSql, new SqliteParameter("@id", Photo5Dao.ConvertUid(id)));
                }
                else
                {
                    // Blob comparison requires the exact 16 bytes stored in the row.
                    table = sqliteHelper.ExecuteDataTable(selectAlbumByZUUIDSql, new SqliteParameter("@id", id));
                }

                if (table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];
                    return this.ParseAlbum(row);
                }
            }
            catch (ArgumentException argEx)
            {
                // Only ArgumentException is caught here, so an SQLite error still reaches the
                // caller.
                Loger.WriteLine(string.Format("GetAlbum id Ex:{0}", argEx), LogerLevel.Error);
            }

            return null;
        }

        public bool EditAlbum(int albumId, string title)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.EditAlbum(albumId, title, sqliteHelper);
            }
        }


        /// <summary>
        /// Returns false when the album is missing or when the update throws. Otherwise it returns
        /// whatever ExecuteTransaction reports.
        /// </summary>
        public bool EditAlbum(int albumId, string title, SqliteHelper sqliteHelper)
        {
            // ContainAlbum treats PHOTOLIB_ID as present, so the update still runs for it even
            // though no row has that Z_PK.
            if (!ContainAlbum(sqliteHelper, albumId))
            {
                return false;
            }

            String[] sqls = new String[]
            {   
                updateAlbumTitleSql,
            };

            try
            {
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // album title
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", albumId),
                        new SqliteParameter("@title", title)
                    }
                };

                // The parameter array runs parallel to sqls: entry i binds statement i.
                return sqliteHelper.ExecuteTransaction(sqls, parameter);
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Delete Album By Id
        /// </summary>
        /// <param name="albumid"></param>
        /// <returns></returns>
        public bool DeleteAlbum(int albumId, SqliteHelper sqliteHelper)
        {
            if (!this.ContainAlbum(sqliteHelper, albumId))
            {
                return false;
            }

            string[] sqls;

            // Removes the album's link rows first and then the album row, in one transaction, so
            // no link rows are left pointing at a deleted album if both statements commit
            // together.
            if (this.osVersion.Major == (int)OsVersion.Ios5Major)
            {
                sqls = new String[]
                {   
                    "delete from [Z_6ASSETS] where [Z_6ASSETS].[Z_6ALBUMS] = @id",
                    deleteAlbumSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios6Major)
            {
                sqls = new String[]
                {   
                    "delete from [Z_8ASSETS] where [Z_8ASSETS].[Z_8ALBUMS] = @id",
                    deleteAlbumSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios7Major)
            {
                sqls = new String[]
                {   
                    "delete from [Z_11ASSETS] where [Z_11ASSETS].[Z_11ALBUMS] = @id",
                    deleteAlbumSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios8Major)
            {
                sqls = new String[]
                {   
                    "delete from [Z_16ASSETS] where [Z_16ASSETS].[Z_16ALBUMS] = @id",
                    deleteAlbumSql,
                };
            }
            else
            {
                // For majors outside the four fixed ones, the link table name comes from
                // Z_PRIMARYKEY. CheckValue falls back to 16 for FaceAlbum and 23 for Asset when a
                // row is missing.
                PrimaryKey faceAlbumkey = GetPrimaryKeyByName("FaceAlbum", sqliteHelper);
                PrimaryKey assetkey = GetPrimaryKeyByName("Asset", sqliteHelper);
                // Only {0} appears in this format string, so the Asset value is passed but has no
                // effect on the text.
                sqls = new String[]
                {   
                     string.Format("delete from [Z_{0}ASSETS] where [Z_{0}ALBUMS] = @id", CheckValue(faceAlbumkey, 16),CheckValue(assetkey, 23)),
                    deleteAlbumSql,
                };
            }

            try
            {
                // Both statements bind the same album id, one entry per statement in sqls.
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // clear album photos
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", albumId),
                    }, 

                    // delete album
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", albumId),
                    }, 
                };

                // Any exception from the transaction is swallowed and reported as false.
                return sqliteHelper.ExecuteTransaction(sqls, parameter);
            }
            catch
            {
                return false;
            }
        }

        public bool DeleteAlbum(int albumId)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.DeleteAlbum(albumId, sqliteHelper);
            }
        }

        /// <summary>
        /// Add Album
        /// </summary>
        /// <param name="title"></param>
        /// <param name="album"></param>
        /// <returns></returns>
        public bool AddAlbum(string title, out AlbumInfo5 album, SqliteHelper sqliteHelper)
        {
            // Creates a library album with kind 1550. Its id comes from the GenericAlbum
            // Z_PRIMARYKEY counter, and its uid is one step past the largest existing library uid.
            int albumId = 0;
            Guid uid;
            // Runs before the try block, so a failure while computing the uid propagates to the
            // caller instead of returning false.
            this.CreateLibNewGuid(sqliteHelper, out uid);

            // The GenericAlbum counter row holds the last id handed out. For example, Z_MAX 12
            // makes the new album id 13.
            PrimaryKey key = this.GetPrimaryKeyByName("GenericAlbum", sqliteHelper);
            DataTable table = sqliteHelper.ExecuteDataTable(selectMaxPhotoSql);

            if (key != null)
            {
                albumId = key.max + 1;
            }

            // Covers a missing counter row, where albumId is still 0, and a counter that yields 0;
            // in both cases the first id becomes 1.
            if (albumId == 0)
            {
                albumId = 1;
            }

            // The album object is assigned before the insert runs, so the out parameter is set
            // even when the method returns false.
            album = new AlbumInfo5(albumId, AlbumCategory.Library, AlbumKind.Virtual, title, 0, PHOTOLIB_ID, uid.ToByteArray());
            // 1550 matches the kind written by the insert, the kind ParseAlbum maps to
            // Library/Virtual, and the kind CreateLibNewGuid searches for its starting uid.
            album.kind = 1550;

            string[] sqls = new String[]
            {   
                // create album

                insertAlbumSql,
            };

            SqliteParameter uidParameter = null;
            // The uid format must match how rows of this OS version are read back: ParseAlbum
            // reads a blob below Ios8Major and dashed hex text from it on.
            if (this.osVersion.Major < (int)OsVersion.Ios8Major)
            {
                uidParameter = new SqliteParameter("@uid", uid.ToByteArray());
            }
            else
            {
                // The text is written in the ConvertUid form, upper-case in byte order, so
                // lookups by byte[] on iOS 8+ match albums stored through this path.
                uidParameter = new SqliteParameter("@uid", Photo5Dao.ConvertUid(uid.ToByteArray()));
            }

            try
            {
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // create album
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", albumId),
                        new SqliteParameter("@kind", 1550),
                        new SqliteParameter(DbType.Int32) { ParameterName = "@photocount", Value = 0 },
                        new SqliteParameter("@title", title),
                        uidParameter
                    },
                };

                // The insert runs in its own transaction. The counter update below is a separate
                // statement.
                bool exec = sqliteHelper.ExecuteTransaction(sqls, parameter);

                // Advances Z_MAX to the id just used, so the next AddAlbum starts one higher, for
                // example from 13 to 14. Without this step the next call would compute the same id
                // again.
                if (key != null)
                {
                    key.max++;
                    UpdatePrimaryKey(key, sqliteHelper);
                }
                return exec;

            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Add Photo To Album
        /// </summary>
        /// <param name="photoId"></param>
        /// <param name="albumId"></param>
        /// <returns></returns>
        public bool AddPhotoToAlbum(int photoId, int albumId, SqliteHelper sqliteHelper)
        {
            // Both ends must exist first. PHOTOLIB_ID counts as an existing album through
            // ContainAlbum.
            if (!this.ContainAlbum(sqliteHelper, albumId) || !this.ContainPhoto(sqliteHelper, photoId))
            {
                return false;
            }

            string[] sqls = null;

            if (this.osVersion.Major == (int)OsVersion.Ios5Major)
            {
                sqls = new String[]
                {   
                    insertAlbumPhoto5xSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios6Major)
            {
                sqls = new String[]
                {   
                    insertAlbumPhoto6xSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios7Major)
            {
                sqls = new String[]
                {   
                    insertAlbumPhoto7xSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios8Major)
            {
                sqls = new String[]
                {   
                    insertAlbumPhoto8xSql,
                };
            }
            else
            {
                // Same fallback lookup as DeleteAlbum. Both placeholders are used here: {0} gives
                // the table and album column, and {1} gives the asset column.
                PrimaryKey faceAlbumkey = GetPrimaryKeyByName("FaceAlbum", sqliteHelper);
                PrimaryKey assetkey = GetPrimaryKeyByName("Asset", sqliteHelper);
                // The formatted statement replaces the fixed per-version constants for any major
                // other than the four handled above.
                sqls = new String[]
                {   
                     string.Format(Photo5Dao.insertAlbumPhotoFutureSql, CheckValue(faceAlbumkey, 16),CheckValue(assetkey, 23)),
                };
            }

            try
            {
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // album photo
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@albumid", albumId),
                        new SqliteParameter("@photoid", photoId)
                    }, 
                };

                // Adds one link row. The table's own constraints decide what happens when the same
                // pair is inserted twice, and any resulting exception becomes false.
                return sqliteHelper.ExecuteTransaction(sqls, parameter);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Remove photo from album
        /// </summary>
        /// <param name="photoId"></param>
        /// <param name="albumId"></param>
        /// <returns></returns>
        public bool RemovePhotoFromAlbum(int photoId, int albumId, SqliteHelper sqliteHelper)
        {
            // Same existence checks as AddPhotoToAlbum. A missing link is not an error: the delete
            // affects no rows, and the return value is ExecuteTransaction's result.
            if (!this.ContainAlbum(sqliteHelper, albumId) || !this.ContainPhoto(sqliteHelper, photoId))
            {
                return false;
            }

            string[] sqls;
            
            if (this.osVersion.Major == (int)OsVersion.Ios5Major)
            {
                sqls = new String[]
                {   
                    removePhotoFromAlbum5xSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios6Major)
            {
                sqls = new String[]
                {   
                    removePhotoFromAlbum6xSql,

                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios7Major)
            {
                sqls = new String[]
                {   
                     removePhotoFromAlbum7xSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios8Major)
            {
                sqls = new String[]
                {   
                    removePhotoFromAlbum8xSql,
                };
            }
            else
            {
                // Resolves the link table and columns the same way as AddPhotoToAlbum.
                PrimaryKey faceAlbumkey = GetPrimaryKeyByName("FaceAlbum", sqliteHelper);
                PrimaryKey assetkey = GetPrimaryKeyByName("Asset", sqliteHelper);
                sqls = new String[]
                {   
                     string.Format(Photo5Dao.removePhotoFromAlbumFutureSql, CheckValue(faceAlbumkey, 16),CheckValue(assetkey, 23))
                };
            }

            try
            {
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // album photo
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@albumid", albumId),
                        new SqliteParameter("@photoid", photoId)
                    }, 
                };

                return sqliteHelper.ExecuteTransaction(sqls, parameter);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Does not touch the database. The random id is not checked against existing Z_PK values,
        /// and the method always returns true.
        /// </summary>
        public bool CreateNewId(out int photoId)
        {
            // A caller can test the result with GetPhoto or ContainPhoto before using it with
            // AddPhoto.
            photoId = IOSUtils.GenerateRandomIntId();
            return true;
        }


        /// <summary>
        /// Add Photo
        /// </summary>
        /// <param name="id"></param>
        /// <param name="photo"></param>
        /// <returns></returns>
        public bool AddPhoto(int id, out PhotoInfo5 photo, SqliteHelper sqliteHelper)
        {
            // Inserts a PhotoStream asset with the given id. Only ZGENERICASSET is written, so
            // later reads see no file size, and ParsePhoto reports 0 for it.
            Guid uid;
            this.CreateLibNewGuid(sqliteHelper, out uid);

            string[] sqls = new String[]
            {   
                // create photo
                insertPhotoSql,
            };

            // One timestamp is used for modification date, creation date and sort token, so photos
            // added later sort after earlier ones in the ZSORTTOKEN-ordered album queries.
            long nowTime = IOSUtils.DateTimeTo2001(DateTime.Now);
            SqliteParameter uidParameter = null;

            // Same blob-or-hex rule as AddAlbum, so GetPhoto(byte[]) can find the new row by its
            // uid.
            if (this.osVersion.Major < (int)OsVersion.Ios8Major)
            {
                uidParameter = new SqliteParameter("@uid", uid.ToByteArray());
            }
            else
            {
                uidParameter = new SqliteParameter("@uid", Photo5Dao.ConvertUid(uid.ToByteArray()));
            }

            // Name and path are empty because no file columns are written. The out parameter is
            // set even when the insert fails.
            photo = new PhotoInfo5(id, string.Empty, string.Empty, uid.ToByteArray(), DateTime.Now, PhotoType.Photo);

            try
            {
                // DbType.Int32 is set explicitly so the zero values bind as integers.
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // create photo
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", id),
                        new SqliteParameter("@savedassetype", (int)AssetType.PhotoStream),
                        new SqliteParameter(DbType.Int32) { ParameterName = "@thumbnailindex", Value = 0 },
                        new SqliteParameter(DbType.Int32) { ParameterName = "@kind", Value = 0 },
                        new SqliteParameter(DbType.Int32) { ParameterName = "@complete", Value = 0 },
                        new SqliteParameter("@modifydate", nowTime),
                        new SqliteParameter("@createdate", nowTime),
                        new SqliteParameter("@sorttoken", nowTime),
                        uidParameter
                    },
                };

                // A duplicate id or any other SQLite error thrown here is caught below and
                // reported as false.
                bool exec = sqliteHelper.ExecuteTransaction(sqls, parameter);
                return exec;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Delete Photo By Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeletePhoto(int id, SqliteHelper sqliteHelper)
        {
            // Returns false before touching link tables when the photo does not exist.
            if (!this.ContainPhoto(sqliteHelper, id))
            {
                return false;
            }

            string[] sqls;
            // Removes the photo from every album first and then deletes the asset row, in one
            // transaction. The ZADDITIONALASSETATTRIBUTES row is not deleted.
            if (this.osVersion.Major == (int)OsVersion.Ios5Major)
            {
                sqls = new String[]
                {   
                    clearPhotoFromAlbum5xSql,

                    deletePhotoSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios6Major)
            {
                sqls = new String[]
                {   
                    clearPhotoFromAlbum6xSql,

                    deletePhotoSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios7Major)
            {
                sqls = new String[]
                {   
                     clearPhotoFromAlbum7xSql,

                    deletePhotoSql,
                };
            }
            else if (this.osVersion.Major == (int)OsVersion.Ios8Major)
            {
                sqls = new String[]
                {   
                    clearPhotoFromAlbum8xSql,

                    deletePhotoSql,
                };
            }
            else
            {
                // Fallback lookup for other majors. The clear template uses {0} for the table and
                // {1} for the asset column.
                PrimaryKey faceAlbumkey = GetPrimaryKeyByName("FaceAlbum", sqliteHelper);
                PrimaryKey assetkey = GetPrimaryKeyByName("Asset", sqliteHelper);
                sqls = new String[]
                {   
                     string.Format(Photo5Dao.clearPhotoFromAlbumFutureSql, CheckValue(faceAlbumkey, 16),CheckValue(assetkey, 23)),
                    deletePhotoSql,
                };
            }

            try
            {
                // One parameter set per statement, both binding the photo id.
                SqliteParameter[][] parameter = new SqliteParameter[][]
                {
                    // clear photo from albums
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", id),
                    },

                    // delete photo
                    new SqliteParameter[]
                    {
                        new SqliteParameter("@id", id),
                    },
                };

                return sqliteHelper.ExecuteTransaction(sqls, parameter);
            }
            catch
            {

                return false;
            }
        }

        private bool ContainAlbum(SqliteHelper sqliteHelper, int albumId)
        {
            // The synthetic library album always counts as present.
            if (albumId == PHOTOLIB_ID)
            {
                return true;
            }

            DataTable table = sqliteHelper.ExecuteDataTable(selectAlbumByIdSql, new SqliteParameter("@id", albumId));
            if (table.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        private bool ContainPhoto(SqliteHelper sqliteHelper, int id)
        {
            // Reuses the full photo select; only whether any row comes back matters.
            DataTable table = sqliteHelper.ExecuteDataTable(selectPhotoByIdSql, new SqliteParameter("@id", id));
            if (table.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get All Photo In Album
        /// </summary>
        /// <returns></returns>
        public PhotoInfo5[] GetPhotos(int albumId)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.GetPhotos(albumId, sqliteHelper);
            }
        }



        /// <summary>
        /// Returns an empty array rather than null when the query fails or the album has no photos.
        /// </summary>
        public PhotoInfo5[] GetPhotos(int albumId, SqliteHelper sqliteHelper)
        {
            DataTable table = null;
            string sql;
            try
            {
                // The library id is checked before the version branches, so the library listing is
                // the same on every OS version.
                if (albumId == PHOTOLIB_ID)
                {
                    // Lists assets by saved asset type instead of through a link table, because
                    // the library album has no link rows.
                    table = sqliteHelper.ExecuteDataTable(selectLibPhotosSql);
                }
                else if (this.osVersion.Major == (int)OsVersion.Ios5Major)
                {
                    table = sqliteHelper.ExecuteDataTable(selectAlbumPhotos5xSql, new SqliteParameter("id", albumId));
                }
                else if (this.osVersion.Major == (int)OsVersion.Ios6Major)
                {
                    table = sqliteHelper.ExecuteDataTable(selectAlbumPhotos6xSql, new SqliteParameter("id", albumId));
                }
                else if (this.osVersion.Major == (int)OsVersion.Ios7Major)
                {
                    table = sqliteHelper.ExecuteDataTable(selectAlbumPhotos7xSql, new SqliteParameter("id", albumId));
                }
                else if (this.osVersion.Major == (int)OsVersion.Ios8Major)
                {
                    table = sqliteHelper.ExecuteDataTable(selectAlbumPhotos8xSql, new SqliteParameter("id", albumId));
                }
                else
                {
                    // The two lookups run outside any transaction, on the same helper as the
                    // select that follows.
                    PrimaryKey faceAlbumkey = GetPrimaryKeyByName("FaceAlbum", sqliteHelper);
                    PrimaryKey assetkey = GetPrimaryKeyByName("Asset", sqliteHelper);
                    // Produces the per-version select. For example, super values 20 and 30 give a
                    // join on Z_20ASSETS with the columns Z_30ASSETS and Z_20ALBUMS.
                    sql = string.Format(Photo5Dao.selectAlbumPhotosFutureSql, CheckValue(faceAlbumkey, 16),CheckValue(assetkey, 23));
                    table = sqliteHelper.ExecuteDataTable(sql, new SqliteParameter("id", albumId));
                }
            }
            catch (FormatException formatEx)
            {
                Loger.WriteLine(string.Format("GetPhoto DateTime Ex:{0}", formatEx), LogerLevel.Warn);
            }
            catch(SqliteException sqliteEx)
            {
                Loger.WriteLine(string.Format("GetPhotos SQLiteException Ex:{0}", sqliteEx), LogerLevel.Warn);
                // With table null, the loop below is skipped and an empty array is returned.
                table = null;
            }

            // ParsePhoto can return null for a row without an id, and such a null is added to the
            // list as is.
            List<PhotoInfo5> photos = new List<PhotoInfo5>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    PhotoInfo5 photo = this.ParsePhoto(row);
                    photos.Add(photo);
                }
            }
            return photos.ToArray();
        }

        /// <summary>
        /// Lists assets of one saved asset type in ZUUID order, with the same error handling as the
        /// album overload.
        /// </summary>
        public PhotoInfo5[] GetPhotos(AssetType assetType, SqliteHelper sqliteHelper)
        {
            List<PhotoInfo5> photos = new List<PhotoInfo5>();

            DataTable table = null;
            try
            {
                // An exception other than FormatException or SqliteException is not caught and
                // reaches the caller.
                table = sqliteHelper.ExecuteDataTable(selectAssetTypedPhotosSql, new SqliteParameter("saveassettype", (int)assetType));
            }
            catch (FormatException formatEx)
            {
                Loger.WriteLine(string.Format("GetPhoto DateTime Ex:{0}", formatEx), LogerLevel.Warn);
            }
            catch (SqliteException sqliteEx)
            {
                Loger.WriteLine(string.Format("GetPhotos SQLiteException Ex:{0}", sqliteEx), LogerLevel.Warn);
                table = null;
            }

            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    PhotoInfo5 photo = this.ParsePhoto(row);
                    photos.Add(photo);
                }
            }

            return photos.ToArray();
        }

        /// <summary>
        /// Get Specific Photo By Id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="sqliteHelper"></param>
        /// <returns></returns>
        public PhotoInfo5 GetPhoto(int id)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.GetPhoto(id, sqliteHelper);
            }

            
        }

        public PhotoInfo5 GetPhoto(byte[] id)
        {
            using (SqliteHelper sqliteHelper = this.GetSqliteHelper())
            {
                return this.GetPhoto(id, sqliteHelper);
            }
        }

        /// <summary>
        /// Returns null when the id is absent or the query throws a caught exception.
        /// </summary>
        public PhotoInfo5 GetPhoto(int id, SqliteHelper sqliteHelper)
        {
            DataTable table = null;
            try
            {
                table = sqliteHelper.ExecuteDataTable(selectPhotoByIdSql, new SqliteParameter("@id", id));
            }
            catch (FormatException formatEx)
            {
                Loger.WriteLine(string.Format("GetPhoto DateTime Ex:{0}", formatEx), LogerLevel.Warn);
            }
            catch (SqliteException sqliteEx)
            {
                Loger.WriteLine(string.Format("GetPhoto SQLiteException Ex:{0}", sqliteEx), LogerLevel.Warn);
                table = null;
            }

            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];
                    return this.ParsePhoto(row);
                }
            }
          
            return null;
        }

        /// <summary>
        /// Looks a photo up by its 16-byte uid. Invalid input makes ConvertUid throw, and the catch
        /// below turns that into null.
        /// </summary>
        public PhotoInfo5 GetPhoto(byte[] id, SqliteHelper sqliteHelper)
        {
            DataTable table = null;
            try
            {
                // Below Ios8Major the bytes are compared as a blob.
                if (this.osVersion.Major < (int)OsVersion.Ios8Major)
                {
                    table = sqliteHelper.ExecuteDataTable(selectPhotoByZUUIDSql, new SqliteParameter("@id", (byte[])id));
                }
                else
                {
                    // From Ios8Major on, the bytes are turned into dashed upper-case hex. A stored
                    // value with different letter case or layout would not match.
                    table = sqliteHelper.ExecuteDataTable(selectPhotoByZUUIDSql, new SqliteParameter("@id", Photo5Dao.ConvertUid(id)));
                }
            }
            catch (ArgumentException argEx)
            {
                Loger.WriteLine(string.Format("GetPhoto id Ex:{0}", argEx), LogerLevel.Error);
                table = null;
            }
            catch (SqliteException sqliteEx)
            {
                Loger.WriteLine(string.Format("GetPhoto SQLiteException Ex:{0}", sqliteEx), LogerLevel.Warn);
                table = null;
            }

            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];
                    return this.ParsePhoto(row);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first matching Z_PRIMARYKEY row, or null when the name is absent. Callers
        /// handle null with CheckValue or by skipping the counter update.
        /// </summary>
        public PrimaryKey GetPrimaryKeyByName(string name, SqliteHelper sqliteHelper)
        {
            DataTable table = sqliteHelper.ExecuteDataTable(selectPrimaryKeyByNameSql, new SqliteParameter("name", name));
            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                PrimaryKey key = this.ParsePrimaryKey(row);
                return key;
            }

            return null;
        }


        /// <summary>
        /// Not wrapped in a try block, so a database error here reaches AddAlbum's catch and
        /// becomes false there.
        /// </summary>
        private bool UpdatePrimaryKey(PrimaryKey primaryKey, SqliteHelper sqliteHelper)
        {
            // The names are given without the @ prefix used in the statement text.
            int affect = sqliteHelper.ExecuteNonQuery(updatePrimaryKeyByIdSql, new SqliteParameter("id", primaryKey.id),
                                        new SqliteParameter("name", primaryKey.name),
                                        new SqliteParameter("max", primaryKey.max),
                                        new SqliteParameter("super", primaryKey.super));
            // Reports true when at least one row with this Z_ENT was changed.
            return affect > 0;
        }

        /// <summary>
        /// Finds the largest uid among kind-1550 albums and library photos, and returns that uid
        /// advanced by IncreaseGuid. Sharing one counter across both tables keeps a new album from
        /// reusing a photo uid and the reverse.
        /// </summary>
        private void CreateLibNewGuid(SqliteHelper sqliteHelper, out Guid uid)
        {
            byte[] curGuid = null;
            // On an empty match this aggregate still returns one all-NULL row, and ParseAlbum
            // returns null when SafeGetInt reports int.MinValue for the id.
            DataTable albumTable = sqliteHelper.ExecuteDataTable(selectMaxUidKindAlbumSql, new SqliteParameter("@kind", 1550));
            if (albumTable != null)
            {
                if (albumTable.Rows.Count > 0)
                {
                    AlbumInfo5 maxAlbum = null;

                    DataRow albumRow = albumTable.Rows[0];

                    // ParseAlbum decodes the uid with the current version's rule, so curGuid is
                    // raw bytes on every OS version.
                    maxAlbum = ParseAlbum(albumRow);
                    if (maxAlbum != null)
                    {
                        curGuid = maxAlbum.UidData;
                    }
                }
            }

            try
            {
                // The variable is reused for the photo query. If a FormatException is caught,
                // albumTable keeps the album result and ParsePhoto is then applied to that album
                // row.
                albumTable = sqliteHelper.ExecuteDataTable(selectMaxUidLibPhotoSql);
            }
            catch (FormatException formatEx)
            {
                Loger.WriteLine(string.Format("GetPhoto DateTime Ex:{0}", formatEx), LogerLevel.Warn);
            }

            if (albumTable != null)
            {
                if (albumTable.Rows.Count > 0)
                {
                    DataRow albumRow = albumTable.Rows[0];
                    PhotoInfo5 maxPhoto = ParsePhoto(albumRow);

                    if (maxPhoto != null)
                    {
                        // The photo's uid replaces the album's when there was no album uid, or
                        // when IOSUtils.CompareGuid returns true for the photo uid against the
                        // album uid.
                        if (curGuid == null || (curGuid != null && IOSUtils.CompareGuid(maxPhoto.UidData, curGuid)))
                        {
                            curGuid = maxPhoto.UidData;
                        }
                    }
                }
            }

            // An empty database, with no kind-1550 album and no library photo, starts at the fixed
            // LIBPHOTO_STARTUID.
            if (curGuid == null)
            {
                uid = LIBPHOTO_STARTUID;
                return;
            }

            // IncreaseGuid works on the byte form, so the result is converted to text only at
            // insert time.
            uid = IOSUtils.IncreaseGuid(curGuid);
        }

        /// <summary>
        /// Turns one album row into AlbumInfo5, or returns null when the id cannot be read. The uid
        /// is decoded per OS version so callers always receive bytes.
        /// </summary>
        private AlbumInfo5 ParseAlbum(DataRow row)
        {
            int id = IOSUtils.SafeGetInt(row, "id");
            // int.MinValue is the value SafeGetInt returns for an unreadable id, and this method
            // also treats it as the marker for rows to skip.
            if (id == int.MinValue)
            {
                return null;
            }

            string title = IOSUtils.SafeGetStr(row, "title");

            int kind = IOSUtils.SafeGetInt(row, "kind");
            int photoCount = IOSUtils.SafeGetInt(row, "photocount");
            int keyPhotoId = IOSUtils.SafeGetInt(row, "keyphoto");
            byte[] uid = null;
            // Below Ios8Major ZUUID is a blob. From Ios8Major on it is dashed hex text, and
            // HexUidToByte returns null when that text is empty.
            if (this.osVersion.Major < (int)OsVersion.Ios8Major)
            {
                uid = IOSUtils.SafeGetBuffer(row, "uid");
            }
            else
            {
                uid = Photo5Dao.HexUidToByte(IOSUtils.SafeGetStr(row, "uid"));
            }
           

            AlbumKind albumKind = AlbumKind.Virtual;
            AlbumCategory albumCategory = AlbumCategory.Library;
            // Maps the stored kind to a category and real/virtual flag. These mappings decide
            // which albums GetAlbums keeps and how it titles them.
            switch (kind)
            {
                // 1550 is the kind AddAlbum writes, so albums created here come back as
                // Library/Virtual.
                case 1550:
                case 1551:
             
                    albumCategory = AlbumCategory.Library;
                    albumKind = AlbumKind.Virtual;
                    break;
                // A Camera album with kind 2 is Virtual, so GetAlbums does not pick it as the
                // camera roll album.
                case 2:
                    albumCategory = AlbumCategory.Camera;
                    albumKind = AlbumKind.Virtual;
                    break;
                case 15:
                    albumCategory = AlbumCategory.Library;
                    albumKind = AlbumKind.Virtual;
                    break;
                // The only kind that yields Camera/Real, which is the album GetAlbums renames and
                // places first.
                case 1000:
                    albumCategory = AlbumCategory.Camera;
                    albumKind = AlbumKind.Real;
                    break;
                // Unknown kinds get category None and keep the initial Virtual kind.
                default:
                    albumCategory = AlbumCategory.None;
                    break;
            }

            // A missing key photo becomes PHOTOLIB_ID, so callers see one marker instead of
            // int.MinValue.
            AlbumInfo5 album = new AlbumInfo5(id, albumCategory, albumKind, title, photoCount, (keyPhotoId != int.MinValue) ? keyPhotoId : PHOTOLIB_ID, uid);
            return album;
        }

        /// <summary>
        /// Turns one photo row into PhotoInfo5, or returns null when the id cannot be read. Missing
        /// sizes become 0, and missing dates become the current time.
        /// </summary>
        private PhotoInfo5 ParsePhoto(DataRow row)
        {
            int id = IOSUtils.SafeGetInt(row, "id");
            if (id == int.MinValue)
            {
                return null;
            }

            int kind = IOSUtils.SafeGetInt(row, "kind");
            string dir = IOSUtils.SafeGetStr(row, "dir");
            string filename = IOSUtils.SafeGetStr(row, "filename");
            // Fallback display name when the file name is empty. For example, id 42 gives "42",
            // while "IMG_1.JPG" gives "IMG_1".
            string name = id.ToString();
            if (!string.IsNullOrEmpty(filename))
            {
                name = Path.GetFileNameWithoutExtension(filename);
            }
            int saveAssetType = IOSUtils.SafeGetInt(row, "savedassetype");
            int thumbnailIndex = IOSUtils.SafeGetInt(row, "thumbnailindex");
            long size = IOSUtils.SafeGetLong(row, "size");
            // Assets without a ZADDITIONALASSETATTRIBUTES row come back with NULL size, which
            // SafeGetLong reports as long.MinValue and is stored as 0.
            size = size != long.MinValue ? size : 0;

            object dateObj = row["datecreated"];
            DateTime createTime;
            if (dateObj != null && dateObj != DBNull.Value)
            {
                // The double cast matches the real value produced by ROUND in every photo query.
                // The long cast then drops any fraction before DateTimeFrom2001 converts the
                // value.
                createTime = IOSUtils.DateTimeFrom2001((long)(double)dateObj);
            }
            else
            {
                // A NULL date is replaced with the current time, so a photo's dates can change
                // from one read to the next.
                createTime = DateTime.Now;
            }

            object modifyDateObj = row["datemodifyed"];
            DateTime modifyDate;
            if (modifyDateObj != null && modifyDateObj != DBNull.Value)
            {
                modifyDate = IOSUtils.DateTimeFrom2001((long)(double)modifyDateObj);
            }
            else
            {
                modifyDate = DateTime.Now;
            }

            byte[] uid = null;
            // Same version-dependent uid decoding as ParseAlbum.
            if (this.osVersion.Major < (int)OsVersion.Ios8Major)
            {
                uid = IOSUtils.SafeGetBuffer(row, "uid");
            }
            else
            {
                uid = Photo5Dao.HexUidToByte(IOSUtils.SafeGetStr(row, "uid"));
            }

            AlbumCategory photoCategory = AlbumCategory.None;
            // Maps the saved asset type to a category. MyStream and Induction both become Stream,
            // and any unlisted type stays None.
            switch (saveAssetType)
            {
                case (int)AssetType.CameraRoll:
                    photoCategory = AlbumCategory.Camera;
                    break;

                case (int)AssetType.MyStream:
                case (int)AssetType.Induction:
                    photoCategory = AlbumCategory.Stream;
                    break;

                case (int)AssetType.PhotoStream:
                    photoCategory = AlbumCategory.Library;
                    break;

                default:
                    break;
            }

            // Kind 1 is reported as video and every other kind as photo. The path joins dir and
            // filename through IOSUtils.PathCombile.
            PhotoInfo5 photo = new PhotoInfo5(id, name, IOSUtils.PathCombile(dir, filename), uid, photoCategory, createTime, kind == 1 ? PhotoType.Video : PhotoType.Photo, size);
            photo.thumbnailindex = (int)thumbnailIndex;
            photo.modifydate = modifyDate;
            return photo;
        }

        /// <summary>
        /// Copies the four Z_PRIMARYKEY columns into a PrimaryKey. Columns that SafeGetInt cannot
        /// read come through as whatever that method returns, not as an error.
        /// </summary>
        private PrimaryKey ParsePrimaryKey(DataRow row)
        {
            int id = IOSUtils.SafeGetInt(row, "id");
            string name = IOSUtils.SafeGetStr(row, "name");
            int super = IOSUtils.SafeGetInt(row, "super");
            int max = IOSUtils.SafeGetInt(row, "max");
            PrimaryKey key = new PrimaryKey();
            key.id = id; key.max = max; key.name = name; key.super = super;
            return key;
        }


        /// <summary>
        /// Returns the row's Z_SUPER, or num when the row is missing. For example, a null FaceAlbum
        /// key with num 16 yields 16, which names the table Z_16ASSETS.
        /// </summary>
        private static int CheckValue(PrimaryKey key, int num)
        {
            if (key == null)
            {
                return num;
            }

            return key.super;
        }

        /// <summary>
        /// Renders 16 bytes as 32 upper-case hex digits in array order, grouped 8-4-4-4-12. For
        /// example, bytes 00 to 0F give "00010203-0405-0607-0809-0A0B0C0D0E0F".
        /// </summary>
        public static string ConvertUid(byte[] uid)
        {
            // Null and wrong-length input throw instead of returning, and GetAlbum(byte[]) and
            // GetPhoto(byte[]) catch both as ArgumentException.
            if (uid == null)
            {
                throw new ArgumentNullException("Buffer UID");
            }

            if (uid.Length != 16)
            {
                throw new ArgumentException("Buffer UID Length must be 16 ");
            }

            // Each byte becomes two characters: value / 16 for the high digit and value % 16 for
            // the low digit. For example, 0xAB (171) gives 10 and 11, which become 'A' and 'B'.
            char[] hexChars = new char[uid.Length * 2];
            int byteIndex = 0;
            for (int charIndex = 0; charIndex < uid.Length * 2; charIndex += 2)
            {
                byte value = uid[byteIndex++];
                hexChars[charIndex] = GetHexValue(value / 16);
                hexChars[charIndex + 1] = GetHexValue(value % 16);
            }

            // The dashes are inserted from the highest index down, so each insertion leaves the
            // earlier positions unshifted. Positions 20, 16, 12 and 8 of the 32-digit string give
            // the 8-4-4-4-12 grouping.
            StringBuilder builder = new StringBuilder(new string(hexChars));
            builder.Insert(20, '-');
            builder.Insert(16, '-');
            builder.Insert(12, '-');
            builder.Insert(8, '-');
            return builder.ToString();
        }

        /// <summary>
        /// Reverses ConvertUid: dashes are removed and each pair of hex digits becomes one byte, in
        /// order. Empty or null text returns null.
        /// </summary>
        public static byte[] HexUidToByte(string hexUid)
        {
            // A null result lets ParseAlbum and ParsePhoto carry a missing ZUUID as a null uid.
            if (string.IsNullOrEmpty(hexUid))
            {
                return null;
            }

            // Removing every dash makes the input grouping irrelevant, so both dashed and undashed
            // text decode the same way.
            string hex = hexUid.Replace("-", string.Empty);
            // Integer division drops an odd final digit. For example, 33 hex characters give 16
            // bytes.
            int length = hex.Length / 2;
            byte[] buffer = new byte[length];
            for (int i = 0; i < length; i++)
            {
                // Convert.ToByte with base 16 accepts either letter case and throws
                // FormatException on any non-hex character.
                buffer[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return buffer;
        }

        /// <summary>
        /// Maps 0 to 15 onto '0' to '9' and 'A' to 'F'. ConvertUid only passes values in that
        /// range.
        /// </summary>
        private static char GetHexValue(int value)
        {
            if (value < 10)
            {
                return (char)(value + '0');
            }

            // For example, 12 gives 12 - 10 + 'A', which is 'C'.
            return (char)(value - 10 + 'A');
        }
    }
}
