/*
 * Reads SMS and MMS rows from a message database inside a backup folder and turns them into
 * SmsRecord objects with attachment records. The constructor derives every directory and the
 * database path from one root and opens the database through ZKK. The query helpers run the static
 * SQL strings with a single id parameter. ConvertMessage fetches a message's parts, folds text
 * parts into the body and passes the rest to ConvertAttachment, which copies, locates or writes
 * each attachment file under the attachment folder. ResolvePath and FindFile map stored part paths
 * onto the backup's folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;

namespace A
{
    public class SimSmsDB
    {
        /// <summary>
        /// The root passed to the constructor; ResolvePath builds shared-folder paths from it.
        /// </summary>
        private string rootDirectory;
        /// <summary>
        /// Holds the first candidate subfolder when it exists; otherwise it holds the second, which
        /// is used without checking that it exists.
        /// </summary>
        private string dataDirectory;
        private string databasePath;
        private string sharedDirectory;

        private ZKK database;

        private List<SmsRecord> messages;
        /// <summary>
        /// Set only by the constructor; every copied or written attachment path is built under it
        /// by GetAttachmentPath.
        /// </summary>
        private string attachmentDirectory;

        public SimSmsDB(string directory)
        {
            // Null or empty input throws ArgumentException before any field is set.
            if (string.IsNullOrEmpty(directory))
                throw new ArgumentException(LFC.I(23237));

            rootDirectory = directory;
            dataDirectory = Path.Combine(directory, LFC.I(23286));
            if (!Directory.Exists(dataDirectory))
                dataDirectory = Path.Combine(directory, LFC.I(23351));

            databasePath = Path.Combine(dataDirectory, LFC.I(23474));
            sharedDirectory = Path.Combine(rootDirectory, LFC.I(16412));

            // When SOK.BB is false, all four path fields get the same text replacement, so they
            // stay in one form; ZKK then opens the replaced database path.
            if (!SOK.BB)
            {
                rootDirectory = rootDirectory.Replace(LFC.I(987), LFC.I(990));
                dataDirectory = dataDirectory.Replace(LFC.I(987), LFC.I(990));
                databasePath = databasePath.Replace(LFC.I(987), LFC.I(990));
                sharedDirectory = sharedDirectory.Replace(LFC.I(987), LFC.I(990));
            }

            database = new ZKK(databasePath);
            // attachmentDirectory has not been assigned yet at this point, so Directory.Exists
            // receives null and returns false. The folder path is therefore always set, and
            // CreateDirectory, which does nothing for an existing folder, always runs.
            if (!Directory.Exists(attachmentDirectory))
            {
                attachmentDirectory = Path.Combine(dataDirectory, LFC.I(23497));
                Directory.CreateDirectory(attachmentDirectory);
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so each Select string is set before the Query
        /// string that appends to it; moving a Query line above its Select line would build that
        /// query from null plus the suffix alone.
        /// </summary>
        private static string AttachmentSelect = LFC.I(23526);
        private static string AttachmentQuery = AttachmentSelect + LFC.I(23736);
        private static string ContactSelect = LFC.I(23809);
        private static string ContactQuery = ContactSelect + LFC.I(23961);
        private static string MessageSelect = LFC.I(24030);
        private static string MessageQuery = MessageSelect + LFC.I(24404);
        private static string ConversationQuery = LFC.I(24507);

        public SmsRecord[] SimSmsArray
        {
            get { return messages.ToArray(); }
        }

        /// <summary>
        /// Builds one record from a message row; any exception inside is traced and null comes
        /// back, so callers must allow for null.
        /// </summary>
        private SmsRecord ConvertMessage(MessageRow message)
        {
            try
            {
                SmsRecord record = new SmsRecord();
                record.Id = message.id;
                record.Time = ToDateTime(message.timeStamp);
                record.Locked = false;

                // An empty sender address leaves Number at whatever SmsRecord starts with.
                if (!string.IsNullOrEmpty(message.sendersAddress))
                {
                    record.Number = message.sendersAddress;
                }

                // sendersId keeps its default of -1 when unset, giving the string "-1".
                record.ContactId = message.sendersId.ToString();

                // Only two type strings are matched; any other type leaves SmsType at its initial
                // value until the attachment check below.
                string messageType = message.type;
                if (messageType == LFC.I(22437))
                {
                    record.SmsType = GEI.Sms;
                }
                else if (messageType == LFC.I(22498))
                {
                    record.SmsType = GEI.Mms;
                }

                record.ThreadId = message.threadId;
                // Text parts are appended in the order AttachmentQuery returns them.
                List<AttachmentRow> parts = GetAttachments(message.id);
                List<BB10SmsAttachRecord> attachments = new List<BB10SmsAttachRecord>();
                using (List<AttachmentRow>.Enumerator enumerator = parts.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        AttachmentRow part = enumerator.Current;

                        // A part counts as body text only when it has the text type, no stored
                        // path and index 0. It produces no attachment and is joined to the body
                        // with a separator between parts, e.g. two such parts A and B give A,
                        // separator, B.
                        if (part.type == LFC.I(10699) && string.IsNullOrEmpty(part.path) && part.attIndex == 0)
                        {
                            if (!string.IsNullOrEmpty(record.Content))
                                record.Content += LFC.I(12845);

                            record.Content += part.bodyBytes;
                            continue;
                        }

                        // A null result means ConvertAttachment caught an exception; such parts
                        // are left out.
                        BB10SmsAttachRecord attachment = ConvertAttachment(part, record.Time);
                        if (attachment != null)
                            attachments.Add(attachment);
                    }
                }

                record.Attachments = attachments.ToArray();

                // With at least one attachment, the joined text becomes the subject and the body
                // is emptied; with none, the message is treated as SMS whatever its type string
                // said.
                if (record.Attachments.Length != 0)
                {
                    record.Subject = record.Content;
                    record.Content = string.Empty;
                }
                else
                {
                    record.SmsType = GEI.Sms;
                }

                // Folder ids outside 1 to 4 leave SendState and Read unset. Received messages
                // count as read only with status 1; outgoing ones count as read.
                switch (message.folderId)
                {
                    case 1:
                        {
                            record.SendState = KEI.Received;
                            record.Read = (message.status == 1);
                            break;
                        }
                    case 2:
                        {
                            record.SendState = KEI.Draft;
                            record.Read = true;
                            break;
                        }
                    case 3:
                        {
                            record.SendState = KEI.Sending;
                            record.Read = true;
                            break;
                        }
                    case 4:
                        {
                            record.SendState = KEI.Sent;
                            record.Read = true;
                            break;
                        }
                }

                return record;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(LFC.I(22559) + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Builds an attachment record from one part, using the message time for both added and
        /// modified times; exceptions are traced and give null.
        /// </summary>
        private BB10SmsAttachRecord ConvertAttachment(AttachmentRow part, DateTime time)
        {
            try
            {
                BB10SmsAttachRecord value = new BB10SmsAttachRecord();
                value.AddedTime = (value.ModifiedTime = time);

                // The extension is the part name's extension without its dot, e.g. "photo.jpg"
                // gives "jpg"; a name without a dot gives an empty extension.
                value.Extension = Path.GetExtension(part.name).TrimStart('.');
                value.FileName = part.name;
                value.Id = part.rowId;
                value.MediaType = GetMediaType(part.type);
                // The MIME type looked up from the extension wins; the part's own type is the
                // fallback when the lookup gives nothing.
                value.MimeType = HQK.Z(value.Extension);

                if (string.IsNullOrEmpty(value.MimeType))
                {
                    value.MimeType = part.type;
                }

                value.StoreMedium = PXH.SmsAttachment;
                value.Title = part.name;
                value.Type = part.type;

                if (!string.IsNullOrEmpty(part.path))
                {
                    // When ResolvePath cannot map the stored path it returns an empty string,
                    // which takes the else branch below just like a missing file.
                    string sourcePath = ResolvePath(part.path);
                    if (!string.IsNullOrEmpty(sourcePath) && File.Exists(sourcePath))
                    {
                        string fileName = Path.GetFileName(sourcePath);
                        string copyPath = null;
                        // A copy is made only when the source file name equals the part name and
                        // there is an extension; e.g. row 12 named "photo.jpg" is copied to
                        // "12_photo.jpg" in the attachment folder. Otherwise, or when
                        // GetAttachmentPath refuses the name, the record points at the source file
                        // in place.
                        if (fileName == part.name && !string.IsNullOrEmpty(value.Extension))
                            copyPath = GetAttachmentPath(part.rowId + "_" + part.name);

                        if (copyPath != null)
                        {
                            // The copy name carries the attachment row id; overwrite is true, so
                            // a copy of the same attachment is replaced.
                            File.Copy(sourcePath, copyPath, true);
                            value.Path = copyPath;
                        }
                        else
                            value.Path = sourcePath;

                        // Size is read from whichever file Path now names, copy or source.
                        FileInfo fileInfo = new FileInfo(value.Path);
                        value.Size = fileInfo.Length; 
                    }
                    else
                    {
                        Trace.WriteLine(LFC.I(22628) + part.path);
                        // A missing file is searched for by title and extension under the backup's
                        // attachment root; when nothing is found, Path stays unset.
                        FileInfo found = FindFile(sourcePath, value.Title, value.Extension);
                        if (found != null)
                        {
                            value.Path = found.FullName;
                            value.Size = found.Length;
                        }
                        else
                            Trace.WriteLine(LFC.I(22699) + part.path);
                    }
                }
 
                // Text parts with no stored path are written out as files, so they end up with a
                // Path like other attachments.
                if (string.IsNullOrEmpty(part.path) && value.MediaType == ZALRELIN.Device.MediaType.SMSText)
                {
                    try
                    {
                        // The body string is turned into bytes with UTF-8.
                        byte[] bytes = Encoding.UTF8.GetBytes(part.bodyBytes);


                        // A name ending in either checked suffix loses its last four characters,
                        // and title, extension and file name are taken from the shortened name.
                        if (part.name.EndsWith(LFC.I(22782)) || part.name.EndsWith(LFC.I(22797)))
                        {
                            part.name = part.name.Substring(0, part.name.Length - 4);
                            value.Title = part.name;
                            value.Extension = Path.GetExtension(part.name).TrimStart('.');
                            value.FileName = part.name;
                        }

                        // A null result means the name is empty or would resolve outside the
                        // attachment folder, and in that case nothing is written. The file name
                        // carries the attachment row id, as copies do.
                        string outputFile = string.IsNullOrEmpty(part.name) ? null : GetAttachmentPath(part.rowId + "_" + part.name);
                        if (outputFile != null)
                        {
                            // FileMode.Create replaces an existing file of the same name; any
                            // exception in this block is swallowed, leaving Path and Size unset.
                            using (FileStream file = new FileStream(outputFile, FileMode.Create, FileAccess.ReadWrite))
                            {
                                file.Write(bytes, 0, bytes.Length);
                                file.Close();
                            }

                            {
                                FileInfo fi = new FileInfo(outputFile);
                                value.Path = fi.FullName;
                                value.Size = fi.Length;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // When the name gave no extension, the extension of the resolved file is used, and
                // title and file name become the part name, a separator and that extension.
                if (string.IsNullOrEmpty(value.Extension))
                {
                    if (!string.IsNullOrEmpty(value.Path))
                    {
                        value.Extension = Path.GetExtension(value.Path).TrimStart('.');
                        if (!string.IsNullOrEmpty(value.Extension))
                            value.FileName = value.Title = part.name + LFC.I(22814) + value.Extension;
                    }
                }

                value.Thumbnail = OGC.I;

                
                // A record that ended with no file path is not returned; MJC.I is returned in its
                // place.
                return (string.IsNullOrEmpty(value.Path) ? MJC.I : value);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(LFC.I(22817) + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns a path inside the attachment folder, or null for an empty name or one whose full
        /// path falls outside it. The base gets exactly one trailing separator, so a sibling folder
        /// whose name merely begins with the same text does not pass, and names such as "..\x" that
        /// climb out also return null. The comparison ignores case.
        /// </summary>
        private string GetAttachmentPath(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            string baseDir = Path.GetFullPath(attachmentDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string combined = Path.Combine(attachmentDirectory, name);
            if (!Path.GetFullPath(combined).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                return null;

            return combined;
        }

        /// <summary>
        /// After the same text replacement as the constructor, a path without the marker substring
        /// gives null at once; otherwise every file below the attachment root is searched
        /// recursively.
        /// </summary>
        private FileInfo FindFile(string path, string title, string extension)
        {
            path = path.Replace(LFC.I(987), LFC.I(990));
            if (!path.Contains(LFC.I(22892)))
                return null;

            string root = FindAttachmentRoot(path);
            // LJC.I is returned unchanged when the root folder does not exist.
            FileInfo result = LJC.I;
            if (Directory.Exists(root))
            {
                DirectoryInfo directory = new DirectoryInfo(root);
                FileInfo[] files = directory.GetFiles(LFC.I(943), SearchOption.AllDirectories);
                // The first pass compares names as stored; only when it finds nothing does a
                // second pass compare re-encoded names.
                result = PickLargestMatch(files, title, extension, false);
                if (result == null)
                    result = PickLargestMatch(files, title, extension, true);
            }

            return result;
        }

        /// <summary>
        /// Walks up one parent at a time until a parent's lowercased path ends with the checked
        /// text, then returns the child path at that level, not the parent itself.
        /// </summary>
        private string FindAttachmentRoot(string path)
        {
            string parent = Path.GetDirectoryName(path);
            if (parent.ToLower().EndsWith(LFC.I(22907)))
                return path;

            return FindAttachmentRoot(parent);
        }

        /// <summary>
        /// Keeps the largest file whose name contains the title; when two are the same length, the
        /// one found first stays. An exception is traced and the best match so far is returned.
        /// </summary>
        private FileInfo PickLargestMatch(FileInfo[] files, string title, string extension, bool reencode)
        {
            FileInfo best = LJC.I;
            try
            {
                FileInfo[] candidates = files;
                for (int index = 0; index < candidates.Length; index++)
                {
                    FileInfo candidate = candidates[index];
                    if (!string.IsNullOrEmpty(extension))
                    {
                        if (candidate.Extension.ToLower() == extension) 
                            continue;
                    }

                    string name = candidate.Name;
                    if (reencode)
                    {
                        // In the second pass, the name is turned into bytes with the system
                        // default encoding, and those bytes are read back as UTF-8 before the
                        // title test.
                        byte[] bytes = Encoding.Default.GetBytes(name);
                        name = Encoding.UTF8.GetString(bytes);
                    }

                    if (name.Contains(title))
                    {
                        if (best == null)
                        {
                            best = candidate;
                        }
                        else if (best.Length < candidate.Length)
                        {
                            best = candidate;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(LFC.I(22918) + ex.Message);
            }

            return best;
        }

        /// <summary>
        /// Null or empty gives Undefined. The first three tests are case-insensitive substring
        /// matches tried in order, so a type matching more than one gets the earliest result. The
        /// last two are exact, case-sensitive comparisons.
        /// </summary>
        private MediaType GetMediaType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return MediaType.Undefined;
            }
            else if (type.ToLower().Contains(LFC.I(18085)))
            {
                return MediaType.Image;
            }
            else if (type.ToLower().Contains(LFC.I(18098)))
            {
                return MediaType.Video;
            }
            else if (type.ToLower().Contains(LFC.I(18111)))
            {
                return MediaType.Audio;
            }
            else
            {
                if (type == LFC.I(10699))
                {
                    return MediaType.SMSText;
                }
                else if (type == LFC.I(18124))
                {
                    return MediaType.AppIcon;
                }
            }
            
            return MediaType.Undefined;
        }

        /// <summary>
        /// Maps a stored part path to a file path under the backup, choosing by prefix; an unknown
        /// prefix is traced and leaves the result empty. Any exception is traced, and the value
        /// reached so far, often empty, is returned.
        /// </summary>
        private string ResolvePath(string path)
        {
            string result = string.Empty;
            try
            {
                if (path.StartsWith(LFC.I(16857)))
                {
                    string fileName = Path.GetFileName(path);
                    // Replace removes every occurrence of the prefix, not only the leading one.
                    // The folder is the text up to the first separator after it; with no
                    // separator, IndexOf gives -1, Substring throws, and the empty result is
                    // returned.
                    string folder = path.Replace(LFC.I(16857), string.Empty);
                    folder = folder.Substring(0, folder.IndexOf(LFC.I(990)));
                    // The folder sits under the same shared subfolder as sharedDirectory, rebuilt
                    // here from rootDirectory.
                    result = Path.Combine(rootDirectory, LFC.I(16412));
                    result = Path.Combine(result, folder);

                    if (!SOK.BB)
                        result = result.Replace('\\', '/');
                    else
                        result = result.Replace('/', '\\');

                    // Separators are normalized before IZB.I combines the folder with the file
                    // name.
                    result = IZB.I(result, fileName);
                }
                else if (path.StartsWith(LFC.I(22977)))
                {
                    // The other two prefixes are removed, and the rest is placed under the data
                    // directory.
                    result = path.Replace(LFC.I(22977), string.Empty);
                    result = Path.Combine(dataDirectory, result);
                }
                else if (path.StartsWith(LFC.I(23024)))
                {
                    result = path.Replace(LFC.I(23024), string.Empty);
                    result = Path.Combine(dataDirectory, result);
                }
                else
                {
                    Trace.WriteLine(LFC.I(23129) + path);
                }

                // Separators are normalized again, so each returned path uses one style: forward
                // slashes when SOK.BB is false, backslashes when it is true.
                if (!SOK.BB)
                    result = result.Replace('\\', '/');
                else
                    result = result.Replace('/', '\\');
                
            }
            catch (Exception ex)
            {
                Trace.WriteLine(LFC.I(23180) + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Converts Unix epoch milliseconds to a local time. The UTC result is converted to local
        /// time with the zone rules for that date. Example: 86400000 gives the epoch plus one day.
        /// </summary>
        private DateTime ToDateTime(long milliseconds)
        {
            DateTime lt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return lt.AddMilliseconds(milliseconds).ToLocalTime();
        }

        private List<ConversationRow> GetConversations()
        {
            return database.I<ConversationRow>(ConversationQuery);
        }

        /// <summary>
        /// The message id is bound as a named SQLite parameter rather than pasted into the SQL
        /// text.
        /// </summary>
        private List<AttachmentRow> GetAttachments(int messageId)
        {
            ZKK db = database;
            string query = AttachmentQuery;

            return db.I<AttachmentRow>(query, new System.Data.SQLite.SQLiteParameter[1] 
            {
                new System.Data.SQLite.SQLiteParameter(LFC.I(4337), messageId)
            });
        }

        /// <summary>
        /// GetMessages and GetContacts bind the thread id under the same parameter name.
        /// </summary>
        private List<MessageRow> GetMessages(int threadId)
        {
            ZKK db = database;
            string query = MessageQuery;
            return db.I<MessageRow>(query, new System.Data.SQLite.SQLiteParameter[1] 
            {
                new System.Data.SQLite.SQLiteParameter(LFC.I(17978), threadId)
            });
        }

        private List<ContactRow> GetContacts(int threadId)
        {
            ZKK db = database;
            string query = ContactQuery;
            return db.I<ContactRow>(query, new System.Data.SQLite.SQLiteParameter[1] 
            {
                new System.Data.SQLite.SQLiteParameter(LFC.I(17978), threadId)
            });
        }

        // Helper Types
        private class AttachmentRow
        {
            /// <summary>
            /// These defaults of -1 and empty string are what a row object holds until query
            /// results fill it. bodyBytes holds text: ConvertMessage appends it to the body, and
            /// ConvertAttachment encodes it as UTF-8.
            /// </summary>
            public int rowId = -1;
            public string name = string.Empty;
            public string type = string.Empty;
            public string path = string.Empty;
            public string iconPath = string.Empty;
            public int msgId = -1;
            public string encoding = string.Empty;
            public string bodyBytes = string.Empty;
            public int attIndex = -1;
        }

        private class ContactRow
        {
            public int contactId = -1;
            public int threadId = -1;
            public string name = string.Empty;
            public string address = string.Empty;
        }

        private class ConversationRow
        {
            public int threadId = -1;
            public int accountId = -1;
            public int status = -1;
            public string subject = string.Empty;
            public string name = string.Empty;
            public long timeStamp = -1;
        }

        private class MessageRow
        {
            /// <summary>
            /// ConvertMessage reads id, type, folderId, threadId, timeStamp, status, sendersAddress
            /// and sendersId from this row.
            /// </summary>
            public int id = -1;
            public string type = string.Empty;
            public int accountId = -1;
            public int folderId = -1;
            public int threadId = -1;
            public string subject = string.Empty;
            public long timeStamp = -1;
            public int status = -1;
            public int transmissionStatus = -1;
            public int inbound = -1;
            public string sendersName = string.Empty;
            public string sendersAddress = string.Empty;
            public int sendersId = -1;
        }
    }
}
