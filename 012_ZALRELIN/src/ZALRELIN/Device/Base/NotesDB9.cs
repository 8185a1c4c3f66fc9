/*
 * Reads notes and their attachments from a SQLite notes database whose tables use a Z-prefixed
 * layout, and can create an empty database with that layout. NotesDB9 builds query text from the
 * NoteSql fragments, runs it through the inherited helper, and copies each result row into a
 * record through the nested row classes. NoteDB9Item turns a note's stored body blob into text: it
 * decompresses the blob as gzip or through an inflater stream, finds a length prefix inside the
 * result, and decodes the bytes that prefix points to as UTF-8. The constructor may call
 * CheckCreateDB, which rebuilds the file when it is missing, empty or reported corrupt, so later
 * reads find the expected tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ZALRELIN.Common;
using System.Reflection;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Notes store reader for the schema in createDBSqls; it relies on dbPath, version, helper and
    /// Exists from NotesDB. The write-side members here return 0 or do nothing, so reading is the
    /// part that touches the database.
    /// </summary>
    public class NotesDB9 : NotesDB, INotesDB, IDisposable
    {
        /// <summary>
        /// The base constructor runs first, so dbPath and helper are already set when CheckCreateDB
        /// uses them. Pass false for needCheckCreateDB to leave an existing file untouched.
        /// </summary>
        public NotesDB9(string dbPath, Version version, bool needCheckCreateDB)
            : base(dbPath, version)
        {
            if (needCheckCreateDB)
            {
                CheckCreateDB();
            }
        }

        /// <summary>
        /// Returns an empty list when the database does not exist, and an empty list when the query
        /// yields no rows. Otherwise it returns one BaseNoteRecord per row, in the query's order.
        /// </summary>
        public IList<BaseNoteRecord> GetItems()
        {
            var list = new List<BaseNoteRecord>();
            if (Exists)
            {
                // The select list comes first. The encryption column is appended only for 9.3 and
                // later, and then the FROM, join conditions and ordering are added. The order
                // fragment begins with " and", so it must follow the WHERE fragment.
                string sql = NoteSql.GetNotesiOS9;
                // System.Version compares component by component. For example, 9.2 gives false and
                // 9.3 or 10.0 give true. This one flag picks the extra column and also tells Fill
                // whether isEncry holds a real value.
                bool isios9_3 = version >= new Version(9, 3);
                if (isios9_3)
                {
                    sql += NoteSql.GetNotesiOS93;
                }
                sql += NoteSql.GetNotesiOS9From + NoteSql.GetNotesiOS9Where + NoteSql.GetNoteiOS9Order;
                // The column aliases in NoteSql.GetNotesiOS9, such as id, creatTime and
                // gzipcontent, match the field names of NoteDB9Item.
                var listdb = helper.ExecuteDataList<NoteDB9Item>(sql);
                if (listdb != null && listdb.Count > 0)
                {
                    foreach (var item in listdb)
                    {
                        var model = new BaseNoteRecord();
                        // Fill does the decompression and text extraction for each row, so a bad
                        // body blob yields empty or title-based content rather than an exception.
                        item.Fill(model, isios9_3);
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        int GetMaxPK()
        {
            // Highest ROWID in the note body table, read with the same scalar helper as the
            // counts.
            return helper.ExecuteIntScalar("SELECT max(ROWID) FROM ZICNOTEDATA");
        }

        public int GetNotesCount()
        {
            // Counts every row in ZICNOTEDATA. GetItems also requires a joined cloud state row and
            // a non-null title, so its list can be shorter than this number.
            return helper.ExecuteIntScalar("select count(*) from ZICNOTEDATA");
        }

        public int GetNotesAttachmentsCount()
        {
            // Uses the same "ZTYPEUTI is not null" test as the attachment query, but across all
            // notes instead of one.
            return helper.ExecuteIntScalar("select count(*) FROM ZICCLOUDSYNCINGOBJECT WHERE ZTYPEUTI is not null");
        }

        public IList<BaseIOSNoteAttachmentRecord> GetAttachments(int noteid)
        {
            var list = new List<BaseIOSNoteAttachmentRecord>();
            if (Exists)
            {
                // The value is passed as a bound parameter instead of being pasted into the SQL
                // text, so the query string stays constant.
                var parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@noteid", noteid),
                };
                string attachsql = NoteSql.GetiOS9NoteAttachment;
                var listdb = helper.ExecuteDataList<AttachmentItem>(attachsql, parameters);
                foreach (AttachmentItem item in listdb)
                {
                    var row = new BaseIOSNoteAttachmentRecord();
                    item.Fill(row);
                    list.Add(row);
                }
            }
            return list;
        }

        int DeleteCallItem(INoteItem noteItem)
        {
            return 0;
        }

        int GetLastInsertRowId()
        {
            // The helper's row id is cast to int.
            return (int)helper.GetLastInsertRowId();
        }

        public int UpdateNoteItem(INoteItem item)
        {
            return 0;
        }

        public int ClearAll()
        {
            return 0;
        }

        public void Commit()
        {
        }

        /// <summary>
        /// Decides whether the database file must be (re)created, then creates it with the full
        /// schema. A file is rebuilt when it is absent, zero bytes long, or when a probe query
        /// fails with SQLiteErrorCode.Corrupt. Every other failure is only logged.
        /// </summary>
        private void CheckCreateDB()
        {
            FileInfo f = new FileInfo(dbPath);
            // A zero-length file counts as missing, because SQLite would open it as a database
            // with no tables.
            bool isCreateNew = !f.Exists || f.Length == 0;

            if (!isCreateNew)
            {
                // The probe runs only while the helper's connection is not already open.
                if (helper.Connection.State != ConnectionState.Open)
                {
                    try
                    {
                        // A cheap query against a table from the schema. Its result is not needed;
                        // only whether it throws matters.
                        int iCount = helper.ExecuteIntScalar("select count(*) from ZICNOTEDATA");
                    }
                    catch (SQLiteException ex)
                    {
                        Loger.WriteLine(string.Format("Open the db {0} error: ", dbPath), ex);
                        // Only a Corrupt result code leads to deletion. Other SQLite errors are
                        // logged and leave isCreateNew false, so the file is kept as it is.
                        switch (ex.ResultCode)
                        {
                            case SQLiteErrorCode.Corrupt:
                                isCreateNew = true;
                                // The connection is closed before the delete so the file is not
                                // held open when FileInfo.Delete removes it.
                                if (helper.Connection.State != ConnectionState.Closed)
                                {
                                    helper.Connection.Close();
                                }
                                f.Delete();
                                break;
                        }
                    }
                }
            }

            if (isCreateNew)
            {
                try
                {
                    // The parent directory may not exist for a new path, and
                    // SQLiteConnection.CreateFile needs it to be present.
                    if (!f.Directory.Exists)
                    {
                        f.Directory.Create();
                    }
                    SQLiteConnection.CreateFile(dbPath);

                    // Runs every statement in createDBSqls on the new empty file. Tables come
                    // before the indexes that name them, so that array order must be kept.
                    helper.ExecuteNonQuery(createDBSqls);
                }
                catch (Exception ex)
                {
                    // Any failure while creating the directory, the file or the schema is logged
                    // and swallowed, so the constructor still completes.
                    Loger.Write(ex);
                }
            }
        }

        /// <summary>
        /// This is the schema created for an empty notes store.
        /// </summary>
        static readonly string[] createDBSqls = new string[] {
            "CREATE TABLE ZICCLOUDSTATE ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCURRENTLOCALVERSION INTEGER, ZINCLOUD INTEGER, ZLATESTVERSIONSYNCEDTOCLOUD INTEGER, ZCLOUDSYNCINGOBJECT INTEGER, ZLOCALVERSIONDATE TIMESTAMP )",
            "CREATE INDEX ZICCLOUDSTATE_ZCLOUDSYNCINGOBJECT_INDEX ON ZICCLOUDSTATE (ZCLOUDSYNCINGOBJECT)",
            "CREATE TABLE ZICCLOUDSYNCINGOBJECT ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCRYPTOITERATIONCOUNT INTEGER, ZISPASSWORDPROTECTED INTEGER, ZMARKEDFORDELETION INTEGER, ZNEEDSINITIALFETCHFROMCLOUD INTEGER, ZNEEDSTOBEFETCHEDFROMCLOUD INTEGER, ZCLOUDSTATE INTEGER, ZCHECKEDFORLOCATION INTEGER, ZFILESIZE INTEGER, ZORIENTATION INTEGER, ZSECTION INTEGER, ZLOCATION INTEGER, ZMEDIA INTEGER, ZNOTE INTEGER, ZSCALEWHENDRAWING INTEGER, ZVERSION INTEGER, ZVERSIONOUTOFDATE INTEGER, ZSTATE INTEGER, ZACCOUNT INTEGER, ZTYPE INTEGER, ZACCOUNT1 INTEGER, ZATTACHMENTVIEWTYPE INTEGER, ZINTEGERID INTEGER, ZLEGACYNOTEINTEGERID INTEGER, ZLEGACYNOTEWASPLAINTEXT INTEGER, ZNOTEHASCHANGES INTEGER, ZTYPE1 INTEGER, ZACCOUNT2 INTEGER, ZGROUP INTEGER, ZNOTEDATA INTEGER, ZISHIDDENNOTECONTAINER INTEGER, ZSORTORDER INTEGER, ZOWNER INTEGER, ZACCOUNTTYPE INTEGER, ZDIDCHOOSETOMIGRATE INTEGER, ZDIDFINISHMIGRATION INTEGER, ZDIDMIGRATEONMAC INTEGER, ZFOLDERTYPE INTEGER, ZIMPORTEDFROMLEGACY INTEGER, ZACCOUNT3 INTEGER, ZPARENT INTEGER, ZDURATION FLOAT, ZMODIFICATIONDATE TIMESTAMP, ZORIGINX FLOAT, ZORIGINY FLOAT, ZPREVIEWUPDATEDATE TIMESTAMP, ZSIZEHEIGHT FLOAT, ZSIZEWIDTH FLOAT, ZHEIGHT FLOAT, ZMODIFIEDDATE TIMESTAMP, ZSCALE FLOAT, ZWIDTH FLOAT, ZSTATEMODIFICATIONDATE TIMESTAMP, ZMODIFICATIONDATEATIMPORT TIMESTAMP, ZCREATIONDATE TIMESTAMP, ZFOLDERSMODIFICATIONDATE TIMESTAMP, ZLEGACYMODIFICATIONDATEATIMPORT TIMESTAMP, ZMODIFICATIONDATE1 TIMESTAMP, ZDATEFORLASTTITLEMODIFICATION TIMESTAMP, ZPARENTMODIFICATIONDATE TIMESTAMP, ZIDENTIFIER VARCHAR UNIQUE, ZPASSWORDHINT VARCHAR, ZSUMMARY VARCHAR, ZTITLE VARCHAR, ZTYPEUTI VARCHAR, ZURLSTRING VARCHAR, ZDEVICEIDENTIFIER VARCHAR, ZCONTENTHASHATIMPORT VARCHAR, ZFILENAME VARCHAR, ZLEGACYCONTENTHASHATIMPORT VARCHAR, ZLEGACYIMPORTDEVICEIDENTIFIER VARCHAR, ZLEGACYMANAGEDOBJECTIDURIREPRESENTATION VARCHAR, ZSNIPPET VARCHAR, ZTHUMBNAILATTACHMENTIDENTIFIER VARCHAR, ZTITLE1 VARCHAR, ZACCOUNTNAMEFORACCOUNTLISTSORTING VARCHAR, ZNESTEDTITLEFORSORTING VARCHAR, ZNAME VARCHAR, ZUSERRECORDNAME VARCHAR, ZTITLE2 VARCHAR, ZSERVERRECORD BLOB, ZREMOTEFILEURL BLOB, ZASSETCRYPTOINITIALIZATIONVECTOR BLOB, ZASSETCRYPTOTAG BLOB, ZCRYPTOINITIALIZATIONVECTOR BLOB, ZCRYPTOSALT BLOB, ZCRYPTOTAG BLOB, ZCRYPTOWRAPPEDKEY BLOB, ZENCRYPTEDVALUESJSON BLOB, ZUNAPPLIEDENCRYPTEDRECORD BLOB, ZMERGEABLEDATA BLOB, ZCRYPTOMETADATAINITIALIZATIONVECTOR BLOB, ZCRYPTOMETADATATAG BLOB, ZENCRYPTEDMETADATA BLOB, ZMETADATA BLOB, ZCRYPTOVERIFIER BLOB )",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZCLOUDSTATE_INDEX ON ZICCLOUDSYNCINGOBJECT (ZCLOUDSTATE)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZLOCATION_INDEX ON ZICCLOUDSYNCINGOBJECT (ZLOCATION)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZMEDIA_INDEX ON ZICCLOUDSYNCINGOBJECT (ZMEDIA)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZNOTE_INDEX ON ZICCLOUDSYNCINGOBJECT (ZNOTE)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZACCOUNT_INDEX ON ZICCLOUDSYNCINGOBJECT (ZACCOUNT)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZACCOUNT1_INDEX ON ZICCLOUDSYNCINGOBJECT (ZACCOUNT1)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZACCOUNT2_INDEX ON ZICCLOUDSYNCINGOBJECT (ZACCOUNT2)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZGROUP_INDEX ON ZICCLOUDSYNCINGOBJECT (ZGROUP)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZNOTEDATA_INDEX ON ZICCLOUDSYNCINGOBJECT (ZNOTEDATA)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZOWNER_INDEX ON ZICCLOUDSYNCINGOBJECT (ZOWNER)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZACCOUNT3_INDEX ON ZICCLOUDSYNCINGOBJECT (ZACCOUNT3)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_ZPARENT_INDEX ON ZICCLOUDSYNCINGOBJECT (ZPARENT)",
            "CREATE INDEX ZICCLOUDSYNCINGOBJECT_Z_ENT_INDEX ON ZICCLOUDSYNCINGOBJECT (Z_ENT)",
            "CREATE TABLE ZICDDEVICE ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZSHARINGEXTENSIONDEVICE INTEGER, ZPERSON INTEGER, ZIDENTIFIER VARCHAR, ZNAME VARCHAR )",
            "CREATE INDEX ZICDDEVICE_ZPERSON_INDEX ON ZICDDEVICE (ZPERSON)",
            "CREATE TABLE ZICGROUP ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZSHARETIMESTAMP INTEGER, ZNOTES INTEGER, ZIDENTIFIER VARCHAR )",
            "CREATE INDEX ZICGROUP_ZNOTES_INDEX ON ZICGROUP (ZNOTES)",
            "CREATE TABLE ZICLOCATION ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZPLACEUPDATED INTEGER, ZATTACHMENT INTEGER, ZLATITUDE FLOAT, ZLONGITUDE FLOAT, ZPLACEMARK BLOB )",
            "CREATE INDEX ZICLOCATION_ZATTACHMENT_INDEX ON ZICLOCATION (ZATTACHMENT)",
            "CREATE INDEX ZICLOCATION_Z_ENT_INDEX ON ZICLOCATION (Z_ENT)",
            "CREATE TABLE ZICNOTECHANGE ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCHANGETYPE INTEGER, ZFOLDER INTEGER, ZLEGACYNOTEINTEGERIDS BLOB, ZNOTEIDENTIFIERS BLOB )",
            "CREATE INDEX ZICNOTECHANGE_ZFOLDER_INDEX ON ZICNOTECHANGE (ZFOLDER)",
            "CREATE TABLE ZICNOTEDATA ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZNOTE INTEGER, ZDATA BLOB )",
            "CREATE INDEX ZICNOTEDATA_ZNOTE_INDEX ON ZICNOTEDATA (ZNOTE)",
            "CREATE TABLE ZICPERSON ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZIDENTIFIER VARCHAR, ZNAME VARCHAR, ZPUBLICCLOUDKITRECORDNAME VARCHAR )",
            "CREATE TABLE ZICSEARCHINDEXTRANSACTION ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZLASTTRANSACTIONID INTEGER, ZIDENTIFIER VARCHAR )",
            "CREATE TABLE ZICSERVERCHANGETOKEN ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZACCOUNT INTEGER, ZZONENAME VARCHAR, ZCKSERVERCHANGETOKEN BLOB )",
            "CREATE INDEX ZICSERVERCHANGETOKEN_ZACCOUNT_INDEX ON ZICSERVERCHANGETOKEN (ZACCOUNT)",
            "CREATE TABLE ZNEXTID ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCOUNTER INTEGER )",
            "CREATE TABLE Z_12NOTES ( Z_12FOLDERS INTEGER, Z_9NOTES INTEGER, PRIMARY KEY (Z_12FOLDERS, Z_9NOTES) )",
            "CREATE INDEX Z_12NOTES_Z_9NOTES_INDEX ON Z_12NOTES (Z_9NOTES, Z_12FOLDERS)",
            "CREATE TABLE Z_4PREVIEWIMAGES ( Z_4ATTACHMENTS INTEGER, Z_5PREVIEWIMAGES INTEGER, PRIMARY KEY (Z_4ATTACHMENTS, Z_5PREVIEWIMAGES) )",
            "CREATE INDEX Z_4PREVIEWIMAGES_Z_5PREVIEWIMAGES_INDEX ON Z_4PREVIEWIMAGES (Z_5PREVIEWIMAGES, Z_4ATTACHMENTS)",
            "CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB)",
            "CREATE TABLE Z_MODELCACHE (Z_CONTENT BLOB)",
            "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER)"
        };

        /// <summary>
        /// One row of the note query. Its fields are filled by name from the column aliases. Fill
        /// copies them into a BaseNoteRecord and derives the text body from gzipcontent. isEncry
        /// holds a value only when the 9.3 column was selected, and otherwise stays 0.
        /// </summary>
        class NoteDB9Item
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int bodyId;
            [Obfuscation]
            public int isDelete;
            [Obfuscation]
            public string artworkid;
            [Obfuscation]
            public DateTime creatTime;
            [Obfuscation]
            public DateTime modifyTime;
            [Obfuscation]
            public string idguid;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public int store;
            [Obfuscation]
            public int operationid;
            [Obfuscation]
            public int isiCloud;
            [Obfuscation]
            public byte[] gzipcontent;

            [Obfuscation]
            public int isEncry;     // ios 9.3
            public NoteDB9Item()
            {

            }

            /// <summary>
            /// For each note, content becomes the title when the note is marked encrypted.
            /// Otherwise the decoded body is cleaned with NoteHelper.CutHTMLLables, and the title
            /// is used if that leaves the body empty. The body blob is decoded in both cases, but
            /// it is kept only for unencrypted notes.
            /// </summary>
            public void Fill(BaseNoteRecord item, bool isiOS93)
            {
                item.id = id;
                item.createTime = creatTime;
                item.modifiedTime = modifyTime;
                item.title = title;
                item.encryption = false;
                item.content = DeEncryContent(gzipcontent);
                if (isiOS93)
                {
                    // A flag of 1 marks the note encrypted, and any other value leaves it
                    // unencrypted. Before 9.3, encryption stays false.
                    item.encryption = (isEncry == 1) ? true : false;
                }

                if (item.encryption)
                {
                    item.content = item.title;
                }
                else
                {
                    // Passed by ref, so the cleaned text replaces item.content in place.
                    NoteHelper.CutHTMLLables(ref item.content);
                    if (string.IsNullOrEmpty(item.content) && !string.IsNullOrEmpty(item.title))
                    {
                        item.content = item.title;
                    }
                }
            }

            /// <summary>
            /// Never throws. A null blob, a decompression failure (null from GetZipContent), a
            /// missing length or any exception all give an empty string.
            /// </summary>
            string DeEncryContent(byte[] gzipcontent)
            {
                string content = string.Empty;
                try
                {
                    if (gzipcontent != null)
                    {
                        // Chooses gzip or inflate by the blob's first bytes. A blob shorter than
                        // three bytes throws inside GetZipContent, and the catch below handles it.
                        byte[] bycontent = GetZipContent(gzipcontent);
                        if (bycontent != null)
                        {
                            content = ReadDeErcryContent(bycontent);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("DeEncryContent failed: " + ex.Message, LogLevel.Error);
                    content = string.Empty;
                }


                return content;

            }

            /// <summary>
            /// Uses GetContentLen to find where the text starts and how many bytes it has, then
            /// decodes those bytes as UTF-8. A length of 0 or -1, the latter for buffers of 13
            /// bytes or fewer, gives an empty string. A length that runs past the buffer makes
            /// Array.Copy throw, and DeEncryContent turns that into an empty string.
            /// </summary>
            string ReadDeErcryContent(byte[] bycontent)
            {
                string content = string.Empty;
                int superstartIndex = 0;
                int len = GetContentLen(bycontent, out superstartIndex);
                if (len > 0)
                {
                    byte[] newcontent = new byte[len];
                    Array.Copy(bycontent, superstartIndex, newcontent, 0, len);
                    content = Encoding.UTF8.GetString(newcontent);
                }
                else
                {
                    content = string.Empty;
                }
                return content;
            }

            byte[] GetZipContent(byte[] input)
            {
                byte[] bycontent = null;
                // 0x1F 0x8B is the gzip signature and 0x08 the deflate method byte. Only input
                // with this header goes to GZipStream. Everything else goes to the inflater
                // stream.
                if (input[0] == 0x1F && input[1] == 0x8B && input[2] == 0x08)
                {
                    bycontent = Decompress(input);
                }
                else
                {
                    bycontent = uncompress(input);
                }

                return bycontent;
            }

            /// <summary>
            /// Reads the whole gzip stream in 64 KiB (0x10000-byte) chunks until Read returns 0.
            /// Each chunk is copied to its exact length so unused buffer bytes are not appended.
            /// Returns null on any failure.
            /// </summary>
            byte[] Decompress(byte[] input)
            {
                List<byte> result = new List<byte>();
                try
                {
                    using (MemoryStream ms = new MemoryStream(input))
                    {
                        using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                        {
                            byte[] resultArray = new byte[0x10000];
                            int readcount = 0;
                            while (true)
                            {
                                readcount = gz.Read(resultArray, 0, resultArray.Length);
                                if (readcount > 0)
                                {
                                    byte[] tmparray = new byte[readcount];
                                    Array.Copy(resultArray, tmparray, readcount);
                                    result.AddRange(tmparray);
                                }
                                else
                                    break;
                            }
                        }

                        return result.ToArray();
                    }


                }
                catch (Exception ex)
                {
                    Loger.WriteLine("Decompress failed: " + ex, LogLevel.Error);
                    return null;
                }

            }

            /// <summary>
            /// The same read-until-zero loop with 4 KiB chunks, writing into a MemoryStream.
            /// Returns null on any failure, and GetZipContent passes that null on to
            /// DeEncryContent.
            /// </summary>
            byte[] uncompress(byte[] input)
            {
                try
                {
                    WUL.Zip.Compression.Streams.InflaterInputStream gz = new WUL.Zip.Compression.Streams.InflaterInputStream(new MemoryStream(input));
                    MemoryStream msOut = new MemoryStream();

                    byte[] resultArray = new byte[4 * 1024];
                    while (true)
                    {
                        int readCount = gz.Read(resultArray, 0, resultArray.Length);
                        if (readCount > 0)
                        {
                            msOut.Write(resultArray, 0, readCount);
                        }
                        else
                            break;
                    }
                    gz.Close();
                    return msOut.ToArray();
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("uncompress failed:" + ex, LogLevel.Error);
                    return null;
                }
            }

            /// <summary>
            /// Returns the text length and sets nStartIndex to the first text byte. Inputs of 13
            /// bytes or fewer give -1. If the four-byte marker is not found, nindex stays 0 and the
            /// length is read from offset 1. If no 0x12 byte follows the marker, nindex reaches the
            /// array length, and the reads below throw for DeEncryContent to catch.
            /// </summary>
            int GetContentLen(byte[] byContent, out int nStartIndex)
            {
                int len = 0;
                nStartIndex = -1;
                if (byContent != null && byContent.Length > 13)
                {
                    byte[] bytearr = new byte[] { 8, 0, 0x10, 0 };
                    // The search starts at offset 0, and the first match wins.
                    int newindex = FindIndex(byContent, bytearr, 0);
                    // 定位到readable begin index
                    int nindex = 0;
                    if (newindex >= 0)
                    {
                        // Scanning starts just past the four marker bytes and stops at the first
                        // 0x12. The length bytes follow that position.
                        nindex = newindex + 4;
                        for (; nindex < byContent.Length; nindex++)
                        {
                            if (byContent[nindex] == 0x12)
                            {
                                break;
                            }
                        }
                    }


                    // A length byte of 128 or more uses the three-byte form, and the text then
                    // starts one byte later. For example, 0x85 (133) followed by 2 gives an even
                    // second byte, so part2 = 1 and len = 1*256 + (133-128) = 261, starting at
                    // nindex+3.
                    if (byContent[nindex + 1] >= 128 && byContent[nindex + 2] >= 128)
                    {
                        // Texts of 16384 bytes or more: seven bits from each of the first two
                        // bytes, then the third byte whole, and the text starts at nindex+4.
                        len = (byContent[nindex + 1] & 127) + ((byContent[nindex + 2] & 127) << 7) + (byContent[nindex + 3] << 14);
                        // For example, bytes 0x80, 0x80, 0x01 after nindex give 0 + 0 + (1 << 14)
                        // = 16384, with text from nindex+4.
                        nStartIndex = nindex + 4;
                    }
                    else if (byContent[nindex + 1] >= 128) // 大于128时的算法
                    {
                        // The low bit of the second byte selects the branch. For example, 0x85
                        // (133) then 3 gives nmod = 1 and part2 = 1, so len = 256 + 133 = 389,
                        // read from nindex+3.
                        int nmod = byContent[nindex + 2] % 2;
                        int part2 = byContent[nindex + 2] / 2;
                        if (nmod > 0)
                        {
                            len = part2 * 256 + byContent[nindex + 1];
                        }
                        else
                        {
                            len = part2 * 256 + (byContent[nindex + 1] - 128);
                        }

                        nStartIndex = nindex + 3;
                    }
                    else
                    {
                        // Single-byte form, for first bytes below 128. For example, 0x41 gives a
                        // 65-byte text starting at nindex+2.
                        len = byContent[nindex + 1];
                        nStartIndex = nindex + 2;

                    }


                }
                else
                {
                    len = -1;
                }
                return len;
            }

            /// <summary>
            /// Naive search for array2 inside array from startindex, returning the first match
            /// position or -1. The loop stops once fewer than array2.Length bytes remain. For
            /// example, a pattern sitting at offset 5 returns 5.
            /// </summary>
            int FindIndex(byte[] array, byte[] array2, int startindex)
            {
                for (int i = startindex; i < array.Length; i++)
                {
                    if (i + array2.Length <= array.Length)
                    {
                        int j = 0;
                        for (; j < array2.Length; j++)
                        {
                            if (array[i + j] != array2[j])
                                break;
                        }
                        if (j == array2.Length)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        break;
                    }

                }
                return -1;
            }
        }

        /// <summary>
        /// One attachment row from GetiOS9NoteAttachment. The folder and filename columns come from
        /// the joined media row.
        /// </summary>
        class AttachmentItem
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int noteid;
            [Obfuscation]
            public string typename;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public string thumbname;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int width;
            [Obfuscation]
            public string utitype;
            [Obfuscation]
            public string folder;
            [Obfuscation]
            public string filename;
            public AttachmentItem()
            {
            }
            /// <summary>
            /// Copies the row into the record. When a filename is present, Fill also builds the
            /// on-device path under the fixed notes media directory plus folder and filename, and
            /// takes the MIME type from the file extension. MediaType is always derived from
            /// whatever MIME type results.
            /// </summary>
            public void Fill(BaseIOSNoteAttachmentRecord item)
            {
                item.id = id;
                item.thumbname = thumbname;
                item.folder = folder;
                item.FileName = filename;
                // Because of the left join, an attachment without a media row has a null filename,
                // so Path, Extension and the extension-based MIME type are left unset.
                if (!string.IsNullOrEmpty(filename))
                {
                    item.Path = UnixPath.Combine("/var/mobile/Applications/group.com.apple.notes/Media", folder, filename);
                    item.Extension = UnixPath.GetExtensionWithoutDot(filename);
                    item.MimeType = MimeTypes.MimeTypeByExtension(item.Extension);
                }
                item.Title = title;
                item.width = width;
                item.height = height;
                // Falls back to the UTI column when there is no filename, or when the extension
                // lookup leaves MimeType null or empty.
                if (String.IsNullOrEmpty(item.MimeType))
                {
                    item.MimeType = MimeTypes.FromUTIType(utitype);
                }
                item.MediaType = MediaTypeHelper.MediaTypeByMimeType(item.MimeType);
            }
        }

        /// <summary>
        /// sql
        /// </summary>
        private static class NoteSql
        {
            /// <summary>
            /// Select list for notes. Each alias matches a NoteDB9Item field. The two dates have a
            /// fixed offset added and are then turned into local date-time text by SQLite's
            /// unixepoch and localtime modifiers.
            /// </summary>
            public static string GetNotesiOS9 = "select a.Z_PK as id, a.ZNOTEDATA as bodyId, a.ZMARKEDFORDELETION as isDelete, a.ZTHUMBNAILATTACHMENTIDENTIFIER as artworkid, DATETIME(a.ZCREATIONDATE + 978307200, \"unixepoch\", \"localtime\") as creatTime,DATETIME(a.ZMODIFICATIONDATE1 + 978307200, \"unixepoch\", \"localtime\") as modifyTime, a.ZIDENTIFIER as idguid, a.ZTITLE1 as title,  b.Z_PK as store, b.Z_OPT as operationid, b.ZINCLOUD as isiCloud, c.ZDATA as gzipcontent ";
            /// <summary>
            /// Starts with a comma, so it can only be appended directly after GetNotesiOS9.
            /// </summary>
            public static string GetNotesiOS93 = ", a.ZISPASSWORDPROTECTED as isEncry ";
            public static string GetNotesiOS9From = " from ZICCLOUDSYNCINGOBJECT as a, ZICCLOUDSTATE as b,  ZICNOTEDATA as c ";
            /// <summary>
            /// Join conditions written as an implicit inner join: a note row needs both a cloud
            /// state row and a note data row to appear.
            /// </summary>
            public static string GetNotesiOS9Where = " where b.Z_PK = a.ZCLOUDSTATE and c.Z_PK = a.ZNOTEDATA ";

            public static string GetNoteiOS9Attachid = "select ZTHUMBNAILATTACHMENTIDENTIFIER as artworkid from ZICCLOUDSYNCINGOBJECT where ZMARKEDFORDELETION = 1 and artworkid is not null";
            public static string GetNoteiOS9Attachid2 = "select ZIDENTIFIER as artworkid from  ZICCLOUDSYNCINGOBJECT where  Z_PK in  (select ZMEDIA from ZICCLOUDSYNCINGOBJECT where ZNOTE in (select Z_PK from ZICCLOUDSYNCINGOBJECT where ZMARKEDFORDELETION = 1))";

            /// <summary>
            /// Like GetNoteiOS9Order, this starts with " and" and is meant to follow the WHERE
            /// fragment. It keeps rows flagged for deletion, newest modification first.
            /// </summary>
            public static string GetNoteiOS9Deleted = " and a.ZMARKEDFORDELETION = 1 ORDER BY a.ZMODIFICATIONDATE1 DESC ";
            public static string GetNoteiOS9Order = " and a.ZTITLE1 is not null ORDER BY a.ZMODIFICATIONDATE1 DESC ";

            /// <summary>
            /// The {0} placeholder must be filled with string.Format before the statement is run.
            /// </summary>
            public static string CleariOS9NoteFolder = "delete from Z_{0}NOTES";
            public static string CleariOS9PreviewImage = "delete from Z_{0}PREVIEWIMAGES";
            public static string CleariOS9CloudSync = "delete from ZICCLOUDSYNCINGOBJECT where  ZACCOUNTNAMEFORACCOUNTLISTSORTING is null";
            public static string CleariOS9Notedata = "delete from ZICNOTEDATA";
            public static string CleariOS9NoteChange = "delete from ZICNOTECHANGE";
            public static string GetiOS9NoteAttachment = "select a.Z_PK as id, a.ZNOTE as noteid, a.ZMEDIA as attachmenfolderid, a.ZSUMMARY as typename, a.ZTITLE as title, a.ZIDENTIFIER as thumbname, a.ZSIZEHEIGHT as height, a.ZSIZEWIDTH as width, a.ZTYPEUTI as utitype, b.ZIDENTIFIER as folder, b.ZFILENAME as filename from ZICCLOUDSYNCINGOBJECT as a left join ZICCLOUDSYNCINGOBJECT as b on a.ZMEDIA=b.Z_PK where a.ZTYPEUTI is not null and a.ZNOTE = @noteid";
        }
    }
}
