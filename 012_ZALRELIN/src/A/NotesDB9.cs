/*
 * Reads note folders, notes and attachments from a SQLite store into record objects, and writes
 * added folders back or deletes removed ones. The constructor can first build the file from a
 * fixed list of create statements, rebuilding it when SQLite reports corruption. It then caches
 * per-entity ids that the legacy statements format into their text. Reads go through private row
 * classes whose CopyTo methods fill the public records; note bodies are compressed blobs from
 * which a length-prefixed UTF-8 text is pulled. Adding a folder reads the highest current keys
 * once, threads them by reference through each note and attachment insert, and runs the update
 * statements with the final values; fm.Major 11 splits current from legacy statement shapes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Data.SQLite;
using System.Text;


namespace A
{
    /// <summary>
    /// 备忘录数据库
    /// </summary>
    public class NotesDB9 : HVB, FVB, IDisposable
    {
        public enum JVB
        {
            I,
            Z,
            AB,
            BB
        }

        /// <summary>
        /// Entity ids cached by LoadEntityIds. accountEntityId doubles as its loaded flag, so while
        /// it stays 0 every LoadEntityIds call re-reads all of them.
        /// </summary>
        private int accountEntityId;
        private int folderEntityId;
        private int noteEntityId;
        private int folderNoteEntityId;
        private int attachmentEntityId;
        private int attachmentLinkEntityId;
        private int reservedEntityId1;
        private int reservedEntityId2;
        private int reservedEntityId3;
        private int noteBodyEntityId;
        private int maxEntityId;
        /// <summary>
        /// Eight statements, filled once by the static constructor and run together by GB.
        /// </summary>
        static readonly string[] resetCommands;
        /// <summary>
        /// Fifty-six statements, run in array order by EnsureDatabase when the file is created or
        /// rebuilt.
        /// </summary>
        static readonly string[] createCommands;

        /// <summary>
        /// Statement texts resolved once through TWB.I when the class is first used; the entries
        /// named Format are composite formats that get entity ids at call time.
        /// </summary>
        private static class Sql
        {
            public static string NotesSelect = TWB.I(47137);

            public static string EncryptionColumn = TWB.I(47883);

            public static string NotesFrom = TWB.I(47956);

            public static string NotesJoin = TWB.I(48102);

            public static string NotesOrder = TWB.I(49017);

            public static string AttachmentsSelect = TWB.I(49142);

            public static string AccountEntity = TWB.I(49944);

            public static string FolderEntity = TWB.I(50098);

            public static string NoteEntity = TWB.I(50240);

            public static string FoldersSelect = TWB.I(50374);

            public static string SubfoldersSelect = TWB.I(50890);

            /// <summary>
            /// Formatted with folderEntityId alone in Z(INoteFolder).
            /// </summary>
            public static string LegacyFolderJoinFormat = TWB.I(51496);

            /// <summary>
            /// Formatted with noteEntityId first and folderEntityId second.
            /// </summary>
            public static string LegacyFolderFilterFormat = TWB.I(51533);

            public static string FolderFilter = TWB.I(51709);

            public static string FolderNoteEntity = TWB.I(52397);

            public static string AttachmentEntity = TWB.I(52533);

            public static string AttachmentLinkEntity = TWB.I(52671);

            public static string ReservedEntity1 = TWB.I(52813);

            public static string ReservedEntity2 = TWB.I(52971);

            public static string ReservedEntity3 = TWB.I(53143);

            public static string NoteBodyEntity = TWB.I(53317);

            public static string MaxLinkKey = TWB.I(53467);

            public static string MaxObjectKey = TWB.I(53564);

            public static string MaxBodyKey = TWB.I(53675);

            public static string MaxEntity = TWB.I(53776);

            public static string InsertFolderNote = TWB.I(53988);

            public static string InsertNote = TWB.I(54478);

            public static string InsertAttachment = TWB.I(55602);

            public static string InsertAttachmentMedia = TWB.I(56136);

            public static string InsertNoteBody = TWB.I(60398);

            public static string InsertFolderKey = TWB.I(60630);

            public static string InsertFolder = TWB.I(61116);

            public static string StoreId = TWB.I(62130);

            /// <summary>
            /// Formatted with folderEntityId first and noteEntityId second, the reverse of
            /// LegacyFolderFilterFormat, so each call must keep its own argument order.
            /// </summary>
            public static string LegacyLinkNoteFormat = TWB.I(62366);

            public static string LinkNote = TWB.I(62518);

            public static string UpdateBodyKey = TWB.I(62668);

            public static string UpdateLinkKey = TWB.I(62814);

            public static string UpdateObjectKey = TWB.I(62960);
        }

        /// <summary>
        /// Row shape returned by the generic fn.I call for both the top-level folder query and the
        /// subfolder query in I().
        /// </summary>
        private class FolderRow
        {
            public int id;

            public int parentid;

            public string title;

            public string syncid;

            public NotesDB9.JVB foldertype;

            public FolderRow()
            {
            }

            /// <summary>
            /// The cast sends the numeric id to BaseNoteFolderRecord.I, while the uncast folder.I
            /// receives syncid; the two assignments target different inherited members.
            /// </summary>
            public void CopyTo(IOSNoteFolderRecord folder)
            {
                ((BaseNoteFolderRecord)folder).I = this.id;
                // A row whose parentid equals its own id leaves folder.Z untouched.
                if (this.parentid != this.id)
                {
                    folder.Z = this.parentid;
                }
                folder.ez = this.title;
                folder.I = this.syncid;
                // Only JVB.I and JVB.Z set fa; any other foldertype leaves fa as the new record
                // had it.
                switch (this.foldertype)
                {
                    case NotesDB9.JVB.I:
                        folder.fa = EYH.nb;
                        return;
                    case NotesDB9.JVB.Z:
                        folder.fa = EYH.ec;
                        return;
                }
            }
        }

        /// <summary>
        /// Row shape for the note query in Z(INoteFolder); CopyTo reads the id, sync id, times,
        /// title, compressed content and, when asked, isEncry.
        /// </summary>
        private class NoteRow
        {
            public int id;

            public int bodyId;

            public int deletion;

            public DateTime creatTime;

            public DateTime modifyTime;

            public string syncid;

            public string title;

            public int store;

            public int operationid;

            public int isiCloud;

            public byte[] gzipcontent;

            /// <summary>
            /// Only the value 1 counts as encrypted, and only when CopyTo is called with
            /// checkEncryption true.
            /// </summary>
            public int isEncry;

            public NoteRow()
            {
            }

            /// <summary>
            /// Fills a note record from this row. The body comes from the decoded blob, or from the
            /// title when the note is encrypted or the decoded body ends up empty.
            /// </summary>
            public void CopyTo(BaseNoteRecord note, bool checkEncryption)
            {
                note.I = this.id;
                note.DB = this.syncid;
                note.fe = this.creatTime;
                note.ff = this.modifyTime;
                note.AB = this.title;
                note.fd = false;
                // Content is decoded even for encrypted notes; the result is discarded below when
                // fd is set.
                note.BB = this.DecodeContent(this.gzipcontent);
                if (checkEncryption)
                {
                    note.fd = (this.isEncry == 1);
                }
                // Encrypted notes get their title as body and skip the HVB.GVB.I pass entirely.
                if (note.fd)
                {
                    note.BB = note.AB;
                    return;
                }
                // HVB.GVB.I receives BB by reference, so the empty check below runs on whatever it
                // leaves there.
                HVB.GVB.I(ref note.BB);
                // A body that ends up empty shows the title instead, unless the title is empty
                // too.
                if (string.IsNullOrEmpty(note.BB) && !string.IsNullOrEmpty(note.AB))
                {
                    note.BB = note.AB;
                }
            }

            /// <summary>
            /// Null data gives an empty string. Any exception from the decode chain is logged with
            /// its message and also gives an empty string, including index errors from short or
            /// malformed blobs.
            /// </summary>
            private string DecodeContent(byte[] data)
            {
                string text = string.Empty;
                string result;
                try
                {
                    if (data != null)
                    {
                        byte[] decompressed = this.Decompress(data);
                        if (decompressed != null)
                        {
                            text = this.ExtractText(decompressed);
                        }
                    }
                    result = text;
                }
                catch (Exception ex)
                {
                    VPK.I(TWB.I(47014) + ex.Message, UPK.EB);
                    result = string.Empty;
                }
                return result;
            }

            private string ExtractText(byte[] data)
            {
                int offset;
                int length = this.ReadTextLength(data, out offset);
                string result;
                if (length > 0)
                {
                    // Array.Copy throws if length runs past the end of the blob; DecodeContent
                    // catches that and returns empty text.
                    byte[] textBytes = new byte[length];
                    Array.Copy(data, offset, textBytes, 0, length);
                    result = Encoding.UTF8.GetString(textBytes);
                }
                else
                {
                    result = string.Empty;
                }
                return result;
            }

            private byte[] Decompress(byte[] data)
            {
                byte[] result;
                // Bytes 31, 139, 8 are the gzip magic number followed by its deflate method byte;
                // anything else goes to Inflate. An array shorter than three bytes throws here,
                // which DecodeContent catches.
                if (data[0] == 31 && data[1] == 139 && data[2] == 8)
                {
                    result = this.Gunzip(data);
                }
                else
                {
                    result = this.Inflate(data);
                }
                return result;
            }

            /// <summary>
            /// Reads the whole gzip stream in 64 KiB chunks. On failure it logs the exception and
            /// returns EXB.I instead of throwing.
            /// </summary>
            private byte[] Gunzip(byte[] data)
            {
                List<byte> list = new List<byte>();
                byte[] result;
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream(data))
                    {
                        using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                        {
                            byte[] buffer = new byte[65536];
                            int count;
                            while ((count = gZipStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                // Copying only count bytes keeps a short final read from adding
                                // leftover buffer contents.
                                byte[] chunk = new byte[count];
                                Array.Copy(buffer, chunk, count);
                                list.AddRange(chunk);
                            }
                        }
                        result = list.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(TWB.I(47061) + ex, UPK.EB);
                    result = EXB.I;
                }
                return result;
            }

            /// <summary>
            /// Drains a YLN stream over the data in 4096-byte reads into memory; on failure it logs
            /// and returns EXB.I.
            /// </summary>
            private byte[] Inflate(byte[] data)
            {
                byte[] result;
                try
                {
                    YLN inflater = new YLN(new MemoryStream(data));
                    MemoryStream memoryStream = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    int count;
                    while ((count = inflater.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, count);
                    }
                    // The YLN stream is closed only on the success path; if Read throws, the catch
                    // runs without closing it.
                    inflater.Close();
                    result = memoryStream.ToArray();
                }
                catch (Exception ex)
                {
                    VPK.I(TWB.I(47100) + ex, UPK.EB);
                    result = EXB.I;
                }
                return result;
            }

            /// <summary>
            /// Finds the text's byte length and start offset inside the decompressed blob. Null
            /// data or data of 13 bytes or fewer returns -1 with offset -1, which ExtractText turns
            /// into empty text.
            /// </summary>
            private int ReadTextLength(byte[] data, out int offset)
            {
                int result = 0;
                offset = -1;
                if (data != null && data.Length > 13)
                {
                    // Looks for the byte run 8, 0, 16, 0. The length marker is the first byte
                    // equal to 18 after that run.
                    int start = this.IndexOf(data, new byte[]
                    {
                        8,
                        0,
                        16,
                        0
                    }, 0);
                    // If the run is missing, position stays 0 and the length is read from data[1]
                    // onward without looking for 18.
                    int position = 0;
                    if (start >= 0)
                    {
                        position = start + 4;
                        // If no 18 follows, position reaches data.Length and the reads below
                        // throw; DecodeContent turns that into an empty body.
                        while (position < data.Length && data[position] != 18)
                        {
                            position++;
                        }
                    }
                    if (data[position + 1] >= 128 && data[position + 2] >= 128)
                    {
                        // Three-byte length: seven bits from each of the first two bytes, then the
                        // third byte whole, and the text starts right after it.
                        result = (data[position + 1] & 127) + ((data[position + 2] & 127) << 7) + (data[position + 3] << 14);
                        // For example, bytes 133, 129, 2 give 5 + (1 << 7) + (2 << 14) = 5 + 128 +
                        // 32768 = 32901.
                        offset = position + 4;
                    }
                    else if (data[position + 1] >= 128)
                    {
                        // Two-byte length: the low bit of the second byte decides whether the
                        // first byte's top bit stays in the value. For example, 200, 3 gives odd 1
                        // and high 1, so 256 + 200 = 456; 144, 2 gives odd 0 and high 1, so 256 +
                        // 16 = 272.
                        int odd = (int)(data[position + 2] % 2);
                        int high = (int)(data[position + 2] / 2);
                        if (odd > 0)
                        {
                            result = high * 256 + (int)data[position + 1];
                        }
                        else
                        {
                            result = high * 256 + (int)(data[position + 1] - 128);
                        }
                        // Text starts after the marker and the two length bytes.
                        offset = position + 3;
                    }
                    else
                    {
                        // Single-byte length below 128. For example, a marker followed by 5 means
                        // 5 text bytes starting at position + 2.
                        result = (int)data[position + 1];
                        offset = position + 2;
                    }
                }
                else
                {
                    result = -1;
                }
                return result;
            }

            /// <summary>
            /// Plain forward scan that returns the first index where the whole pattern matches, or
            /// -1. It stops as soon as fewer than pattern.Length bytes remain.
            /// </summary>
            private int IndexOf(byte[] data, byte[] pattern, int start)
            {
                int index = start;
                int matched;
                while (index < data.Length)
                {
                    if (index + pattern.Length <= data.Length)
                    {
                        for (matched = 0; matched < pattern.Length; matched++)
                        {
                            if (data[index + matched] != pattern[matched])
                            {
                                break;
                            }
                        }
                        // matched reaches pattern.Length only when the inner loop ran to the end
                        // without a break.
                        if (matched == pattern.Length)
                        {
                            return index;
                        }
                    }
                    else
                    {
                        break;
                    }
                    index++;
                }
                return -1;
            }
        }

        /// <summary>
        /// Row shape for the attachment query in AB(INote).
        /// </summary>
        private class AttachmentRow
        {
            public int id;

            public int noteid;

            public string typename;

            public string title;

            public string thumbname;

            public int height;

            public int width;

            public string utitype;

            public string folder;

            public string filename;

            public AttachmentRow()
            {
            }

            /// <summary>
            /// Fills an attachment record. File fields come from the filename when there is one;
            /// the type in BB falls back to utitype, and ei is derived last from BB.
            /// </summary>
            public void CopyTo(BaseIOSNoteAttachmentRecord attachment)
            {
                ((BaseNoteAttachmentRecord)attachment).I = this.id;
                attachment.Z = this.thumbname;
                attachment.I = this.folder;
                if (!string.IsNullOrEmpty(this.filename))
                {
                    ((BaseFileMediaRecord)attachment).AB = RPK.EB(TWB.I(22408), this.folder, this.filename);
                    ((BaseFileMediaRecord)attachment).I = this.filename;
                    ((BaseFileMediaRecord)attachment).Z = RPK.CB(this.filename);
                    ((BaseFileMediaRecord)attachment).BB = HQK.Z(((BaseFileMediaRecord)attachment).Z);
                }
                ((BaseObjectRecord)attachment).I = this.title;
                attachment.ew = this.width;
                attachment.ex = this.height;
                // BB can still be empty after the filename branch when HQK.Z yields nothing;
                // utitype is the second source.
                if (string.IsNullOrEmpty(((BaseFileMediaRecord)attachment).BB))
                {
                    ((BaseFileMediaRecord)attachment).BB = HQK.DB(this.utitype);
                }
                // ei depends on the final BB, so it must stay after both BB assignments.
                attachment.ei = GQK.Z(((BaseFileMediaRecord)attachment).BB);
            }
        }

        /// <summary>
        /// EnsureDatabase runs before LoadEntityIds, so the ids are read from a file that was just
        /// created or rebuilt.
        /// </summary>
        public NotesDB9(string path, Version version, bool ensureDatabase) : base(path, version)
        {
            if (ensureDatabase)
            {
                this.EnsureDatabase();
            }
            this.LoadEntityIds();
        }

        /// <summary>
        /// Fills both statement arrays in a fixed order. Index order is the execution order used by
        /// GB and EnsureDatabase.
        /// </summary>
        static NotesDB9()
        {
            string[] resets = new string[8];
            resets[0] = TWB.I(31689);
            resets[1] = TWB.I(31740);
            resets[2] = TWB.I(31807);
            resets[3] = TWB.I(31854);
            resets[4] = TWB.I(31905);
            resets[5] = TWB.I(31952);
            resets[6] = TWB.I(32027);
            resets[7] = TWB.I(32092);
            NotesDB9.resetCommands = resets;
            string[] creates = new string[56];
            creates[0] = TWB.I(32131);
            creates[1] = TWB.I(32315);
            creates[2] = TWB.I(37217);
            creates[3] = TWB.I(37401);
            creates[4] = TWB.I(37577);
            creates[5] = TWB.I(37741);
            creates[6] = TWB.I(37901);
            creates[7] = TWB.I(38073);
            creates[8] = TWB.I(38249);
            creates[9] = TWB.I(38425);
            creates[10] = TWB.I(38589);
            creates[11] = TWB.I(38765);
            creates[12] = TWB.I(38929);
            creates[13] = TWB.I(39105);
            creates[14] = TWB.I(39273);
            creates[15] = TWB.I(39433);
            creates[16] = TWB.I(39771);
            creates[17] = TWB.I(39894);
            creates[18] = TWB.I(40180);
            creates[19] = TWB.I(40291);
            creates[20] = TWB.I(40651);
            creates[21] = TWB.I(40795);
            creates[22] = TWB.I(40914);
            creates[23] = TWB.I(41264);
            creates[24] = TWB.I(41400);
            creates[25] = TWB.I(41622);
            creates[26] = TWB.I(41741);
            creates[27] = TWB.I(42047);
            creates[28] = TWB.I(42341);
            creates[29] = TWB.I(42655);
            creates[30] = TWB.I(23449);
            creates[31] = TWB.I(42823);
            creates[32] = TWB.I(43027);
            creates[33] = TWB.I(43177);
            creates[34] = TWB.I(43439);
            creates[35] = TWB.I(26961);
            creates[36] = TWB.I(43655);
            creates[37] = TWB.I(27143);
            creates[38] = TWB.I(43740);
            creates[39] = TWB.I(43920);
            creates[40] = TWB.I(44116);
            creates[41] = TWB.I(44292);
            creates[42] = TWB.I(44492);
            creates[43] = TWB.I(44688);
            creates[44] = TWB.I(44874);
            creates[45] = TWB.I(45040);
            creates[46] = TWB.I(45204);
            creates[47] = TWB.I(45386);
            creates[48] = TWB.I(45558);
            creates[49] = TWB.I(45728);
            creates[50] = TWB.I(45902);
            creates[51] = TWB.I(46098);
            creates[52] = TWB.I(46278);
            creates[53] = TWB.I(46454);
            creates[54] = TWB.I(46656);
            creates[55] = TWB.I(46848);
            NotesDB9.createCommands = creates;
        }

        /// <summary>
        /// Makes sure the file at fl holds a usable database, building it from createCommands when
        /// it is missing, empty or reported corrupt.
        /// </summary>
        private void EnsureDatabase()
        {
            FileInfo fileInfo = new FileInfo(this.fl);
            // A missing or zero-byte file is treated as absent and built from createCommands.
            bool create = !fileInfo.Exists || fileInfo.Length == 0L;
            // An existing file is probed only when fn.I is not already Open; the probe runs the
            // same statement as BB().
            if (!create && this.fn.I.State != ConnectionState.Open)
            {
                try
                {
                    this.fn.Z(TWB.I(30292), BXB.I(0));
                }
                catch (SQLiteException ex)
                {
                    VPK.I(string.Format(TWB.I(8074), this.fl), ex);
                    // Only a Corrupt result code leads to a rebuild: fn.I is closed so the file
                    // can be deleted, then the file is recreated below. Other SQLite errors are
                    // only logged, and the file is kept.
                    if (ex.ResultCode == SQLiteErrorCode.Corrupt)
                    {
                        create = true;
                        if (this.fn.I.State != ConnectionState.Closed)
                        {
                            this.fn.I.Close();
                        }
                        fileInfo.Delete();
                    }
                }
            }
            if (create)
            {
                try
                {
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }
                    // CreateFile makes an empty database file, and the create statements then
                    // build the schema inside it.
                    SQLiteConnection.CreateFile(this.fl);
                    this.fn.I(NotesDB9.createCommands, BXB.I(0));
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so the constructor still goes on to
                    // LoadEntityIds.
                    VPK.I(ex);
                }
            }
        }

        /// <summary>
        /// Looks up each entity id once and caches it; DeleteFolder and AddFolder call this again
        /// before they use the ids.
        /// </summary>
        private void LoadEntityIds()
        {
            // Once accountEntityId is non-zero, later calls keep the cached values and run no
            // queries.
            if (this.accountEntityId == 0)
            {
                this.accountEntityId = this.fn.Z(NotesDB9.Sql.AccountEntity, NXB.I);
                this.folderEntityId = this.fn.Z(NotesDB9.Sql.FolderEntity, NXB.I);
                this.noteEntityId = this.fn.Z(NotesDB9.Sql.NoteEntity, NXB.I);
                this.folderNoteEntityId = this.fn.Z(NotesDB9.Sql.FolderNoteEntity, NXB.I);
                this.reservedEntityId1 = this.fn.Z(NotesDB9.Sql.ReservedEntity1, NXB.I);
                this.reservedEntityId2 = this.fn.Z(NotesDB9.Sql.ReservedEntity2, NXB.I);
                this.reservedEntityId3 = this.fn.Z(NotesDB9.Sql.ReservedEntity3, NXB.I);
                this.attachmentEntityId = this.fn.Z(NotesDB9.Sql.AttachmentEntity, NXB.I);
                this.attachmentLinkEntityId = this.fn.Z(NotesDB9.Sql.AttachmentLinkEntity, NXB.I);
                this.noteBodyEntityId = this.fn.Z(NotesDB9.Sql.NoteBodyEntity, NXB.I);
                // maxEntityId is read with BXB.I(0) as the second argument instead of the NXB.I
                // used for the other lookups.
                this.maxEntityId = this.fn.Z(NotesDB9.Sql.MaxEntity, BXB.I(0));
            }
        }

        /// <summary>
        /// Returns the int from the same statement EnsureDatabase uses as its probe.
        /// </summary>
        public int BB()
        {
            return this.fn.Z(TWB.I(30292), BXB.I(0));
        }

        public int CB()
        {
            return this.fn.Z(TWB.I(30426), BXB.I(0));
        }

        /// <summary>
        /// Returns an empty list, never null, when base.IB is false. Otherwise it returns one
        /// record per attachment row selected by the note's TB.
        /// </summary>
        public IList<BaseIOSNoteAttachmentRecord> AB(INote note)
        {
            List<BaseIOSNoteAttachmentRecord> list = new List<BaseIOSNoteAttachmentRecord>();
            if (base.IB)
            {
                IList<NotesDB9.AttachmentRow> rows = this.fn.I<NotesDB9.AttachmentRow>(NotesDB9.Sql.AttachmentsSelect, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(30566), ((IIntIdentifiable)note).TB)
                });
                foreach (NotesDB9.AttachmentRow row in rows)
                {
                    BaseIOSNoteAttachmentRecord attachment = new BaseIOSNoteAttachmentRecord();
                    row.CopyTo(attachment);
                    list.Add(attachment);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the note query for one folder from parts, runs it with the folder's TB, and turns
        /// each row into a BaseNoteRecord.
        /// </summary>
        public IList<BaseNoteRecord> Z(INoteFolder folder)
        {
            List<BaseNoteRecord> list = new List<BaseNoteRecord>();
            string select = NotesDB9.Sql.NotesSelect;
            string extraFilter = string.Empty;
            // hasEncryption controls both the extra select column and whether NoteRow.CopyTo reads
            // isEncry, so both must stay tied to the same flag.
            bool hasEncryption = UYB.I(this.fm, new Version(9, 3));
            if (hasEncryption)
            {
                select = SXB.I(select, NotesDB9.Sql.EncryptionColumn);
            }
            string command;
            // From fm.Major 11 the folder filter is fixed text. Below that, the join and filter
            // are built with string.Format from cached entity ids, and the formatted join goes
            // before NotesJoin.
            if (this.fm.Major >= 11)
            {
                command = VYB.I(new string[]
                {
                    select,
                    NotesDB9.Sql.NotesFrom,
                    NotesDB9.Sql.NotesJoin,
                    NotesDB9.Sql.FolderFilter,
                    extraFilter,
                    NotesDB9.Sql.NotesOrder
                });
            }
            else
            {
                string folderJoin = string.Format(NotesDB9.Sql.LegacyFolderJoinFormat, this.folderEntityId);
                string folderFilter = string.Format(NotesDB9.Sql.LegacyFolderFilterFormat, this.noteEntityId, this.folderEntityId);
                command = VYB.I(new string[]
                {
                    select,
                    NotesDB9.Sql.NotesFrom,
                    folderJoin,
                    NotesDB9.Sql.NotesJoin,
                    folderFilter,
                    extraFilter,
                    NotesDB9.Sql.NotesOrder
                });
            }
            List<NotesDB9.NoteRow> rows = this.fn.I<NotesDB9.NoteRow>(command, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(30581), ((IIntIdentifiable)folder).TB)
            });
            // A null or empty result gives an empty list.
            if (rows != null && rows.Count > 0)
            {
                foreach (NotesDB9.NoteRow row in rows)
                {
                    BaseNoteRecord note = new BaseNoteRecord();
                    row.CopyTo(note, hasEncryption);
                    list.Add(note);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns only subfolder rows. For each top-level folder of the cached account, a second
        /// query fetches its children; the top-level rows themselves are not added, so a folder
        /// with no children contributes nothing. This costs one extra query per top-level folder.
        /// </summary>
        public IList<IOSNoteFolderRecord> I()
        {
            List<IOSNoteFolderRecord> list = new List<IOSNoteFolderRecord>();
            List<NotesDB9.FolderRow> rows = this.fn.I<NotesDB9.FolderRow>(NotesDB9.Sql.FoldersSelect, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(30600), this.accountEntityId)
            });
            foreach (NotesDB9.FolderRow row in rows)
            {
                IOSNoteFolderRecord parent = new IOSNoteFolderRecord();
                row.CopyTo(parent);
                List<NotesDB9.FolderRow> childRows = this.fn.I<NotesDB9.FolderRow>(NotesDB9.Sql.SubfoldersSelect, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(30625), row.id)
                });
                foreach (NotesDB9.FolderRow childRow in childRows)
                {
                    IOSNoteFolderRecord child = new IOSNoteFolderRecord();
                    childRow.CopyTo(child);
                    // Children without a title take the parent's title. fa is always overwritten
                    // with the parent's, so a child's own foldertype does not reach the result.
                    if (string.IsNullOrEmpty(child.ez))
                    {
                        child.ez = parent.ez;
                    }
                    child.fa = parent.fa;
                    list.Add(child);
                }
            }
            return list;
        }

        public int EB(INote note)
        {
            return 0;
        }

        /// <summary>
        /// Matches on id or on title, ignoring case under the current culture. It re-reads all
        /// folders through I() on every call.
        /// </summary>
        private bool FolderExists(INoteFolder folder)
        {
            bool result = false;
            IList<IOSNoteFolderRecord> folders = this.I();
            if (folders.Count > 0)
            {
                foreach (IOSNoteFolderRecord current in folders)
                {
                    if (((BaseNoteFolderRecord)current).I == ((IIntIdentifiable)folder).TB || current.ez.Equals(((IEditableTitle)folder).Title, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the key of the stored folder that FolderExists would match, preferring an id
        /// match over a title match; the folder's own key when none matches.
        /// </summary>
        private int ExistingFolderKey(INoteFolder folder)
        {
            int key = ((IIntIdentifiable)folder).TB;
            bool titleFound = false;
            foreach (IOSNoteFolderRecord current in this.I())
            {
                // An id match wins at once, even after an earlier title match. With stored folders
                // (5, "Work") then (9, "x") and an input with TB 9 titled "work", the first row
                // sets key 5 and the second returns 9.
                if (((BaseNoteFolderRecord)current).I == ((IIntIdentifiable)folder).TB)
                {
                    return ((IIntIdentifiable)folder).TB;
                }
                if (!titleFound && current.ez.Equals(((IEditableTitle)folder).Title, StringComparison.CurrentCultureIgnoreCase))
                {
                    key = ((BaseNoteFolderRecord)current).I;
                    titleFound = true;
                }
            }
            return key;
        }

        /// <summary>
        /// Removes a folder's rows bottom-up, then the folder's own rows, and returns 0.
        /// </summary>
        private int DeleteFolder(INoteFolder folder)
        {
            string deleteObject = TWB.I(30644);
            string deleteLink = TWB.I(30747);
            string deleteNoteBody = TWB.I(30864);
            // Children go first: each attachment's object and link rows, then the note's object,
            // link and body rows, all keyed through TB under the same parameter name.
            foreach (INote note in folder.HBB)
            {
                foreach (INoteAttachmentItem attachment in note.FBB)
                {
                    this.fn.I(deleteObject, new SQLiteParameter[]
                    {
                        new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)attachment).TB)
                    });
                    this.fn.I(deleteLink, new SQLiteParameter[]
                    {
                        new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)attachment).TB)
                    });
                }
                this.fn.I(deleteObject, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)note).TB)
                });
                this.fn.I(deleteLink, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)note).TB)
                });
                this.fn.I(deleteNoteBody, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)note).TB)
                });
            }
            // The folder's own object and link rows are removed only after all its notes.
            this.fn.I(deleteObject, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)folder).TB)
            });
            this.fn.I(deleteLink, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)folder).TB)
            });
            // Only fm.Major 9 and 10 run one more statement, formatted with folderEntityId after
            // the cached ids are reloaded.
            if (this.fm.Major >= 9 && this.fm.Major < 11)
            {
                this.LoadEntityIds();
                string command = string.Format(TWB.I(30947), this.folderEntityId);
                this.fn.I(command, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(204), ((IIntIdentifiable)folder).TB)
                });
            }
            return 0;
        }

        /// <summary>
        /// Inserts the folder when no stored folder matches it, then adds every note under the
        /// matched or new folder key.
        /// </summary>
        private int AddFolder(INoteFolder folder)
        {
            this.LoadEntityIds();
            string storeId = this.fn.I(NotesDB9.Sql.StoreId);
            // The highest link, object and body keys are read once here and then advanced in
            // memory, so every key this call inserts comes from these three counters.
            int linkKey = this.fn.Z(NotesDB9.Sql.MaxLinkKey, BXB.I(0));
            int objectKey = this.fn.Z(NotesDB9.Sql.MaxObjectKey, BXB.I(0));
            int bodyKey = this.fn.Z(NotesDB9.Sql.MaxBodyKey, BXB.I(0));
            // now goes to every insert of this call, so the folder, its notes and their
            // attachments share one timestamp.
            double now = YNK.HB(DateTime.Now);
            string syncId = Guid.NewGuid().ToString();
            // Computed before the existence check. Both methods use the same match rule, so when a
            // folder matches this is its key; otherwise it is replaced by a new object key.
            int folderKey = this.ExistingFolderKey(folder);
            if (!this.FolderExists(folder))
            {
                // For example, with highest keys link 40, object 100 and body 7, a new folder gets
                // link 41 and object 101, and its first note then takes link 42, object 102 and
                // body 8.
                linkKey++;
                objectKey++;
                folderKey = objectKey;
                this.fn.I(NotesDB9.Sql.InsertFolderKey, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(31046), linkKey),
                    new SQLiteParameter(TWB.I(30581), folderKey),
                    new SQLiteParameter(TWB.I(31069), this.folderEntityId),
                    new SQLiteParameter(TWB.I(31092), now)
                });
                this.fn.I(NotesDB9.Sql.InsertFolder, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(30581), folderKey),
                    new SQLiteParameter(TWB.I(31069), this.folderEntityId),
                    new SQLiteParameter(TWB.I(31046), linkKey),
                    new SQLiteParameter(TWB.I(30625), folder.TS),
                    new SQLiteParameter(TWB.I(31115), now),
                    new SQLiteParameter(TWB.I(31138), syncId),
                    new SQLiteParameter(TWB.I(31147), storeId),
                    new SQLiteParameter(TWB.I(31172), ((IEditableTitle)folder).Title)
                });
            }
            // Notes are added even when the folder already existed, linked to the matched folder's
            // key.
            foreach (INote note in folder.HBB)
            {
                this.AddNote(ref linkKey, ref objectKey, ref bodyKey, folderKey, now, note);
            }
            return 0;
        }

        /// <summary>
        /// Inserts one note with its folder link, attachments and body, advancing the shared
        /// counters by reference so that later notes continue from them.
        /// </summary>
        private void AddNote(ref int linkKey, ref int objectKey, ref int bodyKey, int folderKey, double now, INote note)
        {
            linkKey++;
            objectKey++;
            bodyKey++;
            // nextSyncId is stored with the note, handed to the first attachment, and replaced
            // after each attachment.
            string nextSyncId = Guid.NewGuid().ToString();
            string noteSyncId = Guid.NewGuid().ToString();
            DateTime baseDate = new DateTime(1899, 12, 30);
            int noteKey = objectKey;
            // The UTF-8 text is combined with the attachment records by BVB below to form the
            // stored body.
            byte[] content = Encoding.UTF8.GetBytes(note.DW);
            this.fn.I(NotesDB9.Sql.InsertNote, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(30566), noteKey),
                new SQLiteParameter(TWB.I(31195), this.noteEntityId),
                new SQLiteParameter(TWB.I(31212), linkKey),
                new SQLiteParameter(TWB.I(31239), bodyKey),
                new SQLiteParameter(TWB.I(31262), now),
                new SQLiteParameter(TWB.I(31297), baseDate),
                new SQLiteParameter(TWB.I(31324), now),
                new SQLiteParameter(TWB.I(31138), noteSyncId),
                new SQLiteParameter(TWB.I(31359), nextSyncId),
                new SQLiteParameter(TWB.I(31378), note.CW)
            });
            this.fn.I(NotesDB9.Sql.InsertFolderNote, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31397), linkKey),
                new SQLiteParameter(TWB.I(31422), this.folderNoteEntityId),
                new SQLiteParameter(TWB.I(30566), noteKey),
                new SQLiteParameter(TWB.I(31195), this.noteEntityId),
                new SQLiteParameter(TWB.I(31092), now)
            });
            List<BaseIOSNoteAttachmentRecord> attachments = new List<BaseIOSNoteAttachmentRecord>();
            foreach (INoteAttachmentItem item in note.FBB)
            {
                // Each attachment takes the next link and object key. Starting from link 42 and
                // object 102, two attachments get 43/103 and 44/104.
                linkKey++;
                objectKey++;
                BaseIOSNoteAttachmentRecord attachment = new BaseIOSNoteAttachmentRecord(item, nextSyncId, objectKey);
                attachments.Add(attachment);
                this.AddAttachment(linkKey, noteKey, folderKey, now, attachment);
                nextSyncId = Guid.NewGuid().ToString();
            }
            // The body blob is built only after all attachments are inserted, because it needs
            // their records.
            byte[] bytes = new BVB().I(folderKey, content, attachments.ToArray());
            this.fn.I(NotesDB9.Sql.InsertNoteBody, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31239), bodyKey),
                new SQLiteParameter(TWB.I(31439), this.noteBodyEntityId),
                new SQLiteParameter(TWB.I(30566), noteKey),
                new SQLiteParameter(TWB.I(31466), bytes)
            });
            // Below fm.Major 11 the folder link uses the formatted legacy statement; from 11 the
            // fixed LinkNote statement is used. Both get the same folder and note keys.
            if (this.fm.Major < 11)
            {
                string command = string.Format(NotesDB9.Sql.LegacyLinkNoteFormat, this.folderEntityId, this.noteEntityId);
                this.fn.I(command, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(30581), folderKey),
                    new SQLiteParameter(TWB.I(30566), noteKey)
                });
            }
            else
            {
                this.fn.I(NotesDB9.Sql.LinkNote, new SQLiteParameter[]
                {
                    new SQLiteParameter(TWB.I(30581), folderKey),
                    new SQLiteParameter(TWB.I(30566), noteKey)
                });
            }
            // Writes back the counters as they stand after this note; in the example above that is
            // link 44, body 8 and object 104.
            this.fn.I(NotesDB9.Sql.UpdateLinkKey, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31485), linkKey)
            });
            this.fn.I(NotesDB9.Sql.UpdateBodyKey, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31239), bodyKey)
            });
            this.fn.I(NotesDB9.Sql.UpdateObjectKey, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31504), objectKey)
            });
        }

        /// <summary>
        /// Inserts an attachment's link row and then its media row, both keyed by the record's
        /// BaseNoteAttachmentRecord.I and the given link key.
        /// </summary>
        private void AddAttachment(int linkKey, int noteKey, int folderKey, double now, BaseIOSNoteAttachmentRecord attachment)
        {
            this.fn.I(NotesDB9.Sql.InsertAttachment, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31521), linkKey),
                new SQLiteParameter(TWB.I(31566), this.attachmentLinkEntityId),
                new SQLiteParameter(TWB.I(31585), ((BaseNoteAttachmentRecord)attachment).I),
                new SQLiteParameter(TWB.I(31620), this.attachmentEntityId),
                new SQLiteParameter(TWB.I(31092), now)
            });
            // Stores BB and the BaseFileMediaRecord filename that were set when the record was
            // built.
            this.fn.I(NotesDB9.Sql.InsertAttachmentMedia, new SQLiteParameter[]
            {
                new SQLiteParameter(TWB.I(31585), ((BaseNoteAttachmentRecord)attachment).I),
                new SQLiteParameter(TWB.I(31620), this.attachmentEntityId),
                new SQLiteParameter(TWB.I(31521), linkKey),
                new SQLiteParameter(TWB.I(31641), attachment.BB),
                new SQLiteParameter(TWB.I(31670), ((BaseFileMediaRecord)attachment).I)
            });
        }

        /// <summary>
        /// Dispatches on FAB: Delete goes to DeleteFolder, Add goes to AddFolder, and any other
        /// value does nothing. The result is always 0.
        /// </summary>
        public int FB(INoteFolder folder)
        {
            switch (((IDeviceItem)folder).FAB)
            {
                case IWH.Delete:
                    this.DeleteFolder(folder);
                    break;
                case IWH.Modify:
                    break;
                case IWH.Add:
                    this.AddFolder(folder);
                    break;
            }
            return 0;
        }

        public int DB(INoteAttachmentItem attachment)
        {
            return 0;
        }

        /// <summary>
        /// Runs all eight reset statements in one fn.I call and returns its int.
        /// </summary>
        public int GB()
        {
            return this.fn.I(NotesDB9.resetCommands, BXB.I(0));
        }

        public void HB()
        {
        }
    }
}
