/*
 * Helpers for reading the SMS data of an iTunes-style backup. GetSMSDB picks the database reader
 * by iOS major version. The two DevicePathToLocalPath overloads and FindMMSParts map paths stored
 * on the device to files in the local backup folder, and RootPathToMobilePath rewrites
 * /var/mobile/ paths onto the relative upload root. The Generate methods assemble binary blobs for
 * attachments from fixed byte sequences, GUID bytes and lengths written by AddStrLength.
 * ActionCultureNum adds or strips a region's dialling prefix using a table filled once in the
 * static constructor.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using ZALRELIN.Common;
    using ZALRELIN.Device.Base;
    using ZALRELIN.Device.IOS;
    
    internal static class SMSUtils
    {
        /// <summary>
        /// These are device-side absolute paths. DevicePathToLocalPath accepts only paths under
        /// VarSMSRootPath, compared case-sensitively.
        /// </summary>
        public const string VarMobilePath = "/var/mobile/";

        public const string VarMobileLibraryPath = "/var/mobile/Library/";

        public const string VarSMSRootPath = "/var/mobile/Library/SMS/";

        public const string VarSMSAttachmentsRootPath = "/var/mobile/Library/SMS/Attachments/";

        public const string VarSMSPartsRootPath = "/var/mobile/Library/SMS/Parts/";

        /// <summary>
        /// These are relative upload paths; RootPathToMobilePath swaps the /var/mobile/ prefix for
        /// this root.
        /// </summary>
        public const string UploadMediaMobileRoot = "/../";
        
        public const string UPLOADSMSDBPATH = "/../Library/SMS/sms.db";

        public const string UPLOADSMSDBSHMPATH = "/../Library/SMS/sms.db-shm";

        public const string UPLOADSMSDBWALPATH = "/../Library/SMS/sms.db-wal";

        public const string UPLOADSMSALERTPATH = "/../Library/SMS/EmergencyAlerts/PriorAlerts.plist";

        
        private const string SMSDB_FILENAME = "sms.db";

        private const string previewLeft = "-preview-left.jpg";

        private const string previewRight = "-preview-right.jpg";

        private const string preview2xLeft = "-preview_v2-l@2x~iphone.png";

        private const string preview2xRight = "-preview_v2-r@2x~iphone.png";

        private const string preview1xExtension = "jpg";

        private const string preview2xExtension = "png";

        public const char SMSAttachmentPlaceHolderChar = '\uFFFC';

        /// <summary>
        /// Maps an upper-case region code to its dialling prefix; several regions share a prefix,
        /// such as US and CA with "+1".
        /// </summary>
        private static Dictionary<string, string> cultrueDic;


        static SMSUtils()
        {
            // Keys must stay unique. Dictionary.Add throws on a duplicate, which would fail the
            // static constructor and make every member of SMSUtils unusable.
            cultrueDic = new Dictionary<string, string>();
            cultrueDic.Add("US", "+1");
            cultrueDic.Add("AU", "+61");
            cultrueDic.Add("DE", "+49");
            cultrueDic.Add("IT", "+39");
            cultrueDic.Add("GB", "+44");
            cultrueDic.Add("IN", "+91");
            cultrueDic.Add("SA", "+966");
            cultrueDic.Add("JP", "+81");
            cultrueDic.Add("CA", "+1");
            cultrueDic.Add("FR", "+33");
            cultrueDic.Add("CH", "+41");
            cultrueDic.Add("SG", "+65");
            cultrueDic.Add("IL", "+972");
            cultrueDic.Add("BR", "+55");
            cultrueDic.Add("NL", "+31");
            cultrueDic.Add("AT", "+43");
            cultrueDic.Add("HK", "+852");
            cultrueDic.Add("NO", "+47");
            cultrueDic.Add("ES", "+34");
            cultrueDic.Add("IE", "+353");
            cultrueDic.Add("DK", "+45");
            cultrueDic.Add("LB", "+961");
            cultrueDic.Add("MY", "+60");
            cultrueDic.Add("KW", "+965");
            cultrueDic.Add("BE", "+32");
            cultrueDic.Add("CN", "+86");
            cultrueDic.Add("PT", "+351");
            cultrueDic.Add("PL", "+48");
            cultrueDic.Add("KR", "+82");
        }


        /// <summary>
        /// Picks the reader by major version only: 6 and above get SMSDB6, exactly 5 gets SMSDB5,
        /// and anything lower, including 4, gets SMSDB4. The load tasks wrap the returned reader in
        /// using.
        /// </summary>
        public static ISMSDB GetSMSDB(Version iOSVersion, string smsdbPath)
        {
            ISMSDB smsDB;
            if (iOSVersion.Major >= 6)
            {
                smsDB = new SMSDB6(iOSVersion, smsdbPath);
            }
            else if (iOSVersion.Major == 5)
            {
                smsDB = new SMSDB5(iOSVersion, smsdbPath);
            }
            else
            {
                smsDB = new SMSDB4(iOSVersion, smsdbPath);
            }

            return smsDB;
        }

        /// <summary>
        /// Locates an MMS part by folder layout rather than by file lookup. The folder is Parts\
        /// followed by the low byte of ThreadId in two hex digits, then the low four bits of the
        /// item Id in at least two decimal digits. For ThreadId 300 (0x12C) and Id 37 that gives
        /// Parts\2c\05, with file "37-{partId}.{extension}" and preview "37-{partId}-preview"
        /// without an extension. Only the folder's existence is checked, so true does not mean the
        /// files exist.
        /// </summary>
        public static bool FindMMSParts(SmsItem smsItem, string localRootPath, string contentloc, int contentId, int partId, out string localPath, out string previewPath, ref string extension, out bool needFlipPreview)
        {
            localPath = string.Empty;
            previewPath = string.Empty;
            needFlipPreview = false;

            int oldSmsId = smsItem.Id;

            DirectoryInfo dir = new DirectoryInfo(Path.Combine(localRootPath, string.Format(@"Parts\{0:x2}\{1:d2}", smsItem.ThreadId & 0xff, oldSmsId & 0x0F)));
            if (dir.Exists)
            {
                string fileName = string.Format("{0}-{1}.{2}", oldSmsId, partId, extension);
                string previewName = string.Format("{0}-{1}-preview", oldSmsId, partId);

                localPath = PathUtils.Combine(dir.FullName, fileName);
                previewPath = PathUtils.Combine(dir.FullName, previewName);
                // Only received items ask the caller to flip the preview.
                needFlipPreview = smsItem.SendState == SmsSendState.Received;

                return true;
            }
            else
            {
                localPath = string.Empty;
                previewPath = string.Empty;
                needFlipPreview = false;

                return false;
            }
        }

        /// <summary>
        /// The prefix test ignores case. A path under /var/mobile/ has that prefix replaced, so
        /// "/var/mobile/Library/SMS/sms.db" becomes "Library/SMS/sms.db" joined onto "/../"; any
        /// other path comes back as given.
        /// </summary>
        public static string RootPathToMobilePath(string path)
        {
            if (path.StartsWith(VarMobilePath, StringComparison.InvariantCultureIgnoreCase))
            {
                return System.IO.UnixPath.Combine(UploadMediaMobileRoot, path.Substring(VarMobilePath.Length));
            }

            return path;
        }

        /// <summary>
        /// Maps an attachment path under VarSMSRootPath to its backup file. The file name is the
        /// SHA-1 of the full device path plus the attachment's extension, placed in the same
        /// relative folder under localRootPath. Paths outside the SMS root return false with empty
        /// paths. True does not mean the attachment exists: only the 2x preview is tested, and only
        /// to choose between preview names.
        /// </summary>
        public static bool DevicePathToLocalPath(string localRootPath, string path, bool isReceive, out string localPath, out string previewPath, out string extension, out bool needFlipPreview)
        {
            needFlipPreview = false;

            string path1 = PathUtils.ReplacePathInvalidChars(path, ' ');
            // The extension comes from the sanitised path with its dot removed, so "IMG_1.jpeg"
            // gives "jpeg".
            extension = System.IO.Path.GetExtension(path1).TrimStart('.');

            if (path.StartsWith(VarSMSRootPath))
            {
                // This is the folder part of the path relative to the SMS root, using the platform
                // separator; "Attachments/ab/01/IMG_1.jpeg" gives the folder Attachments, ab, 01.
                string locPath = path.Substring(VarSMSRootPath.Length).Replace('/', Path.DirectorySeparatorChar);
                locPath = PathUtils.ReplacePathInvalidChars(locPath, ' ');
                locPath = Path.GetDirectoryName(locPath);

                string v = HashHelper.ComputeSHA1(path, Encoding.Unicode, true);
                var fileName = Path.ChangeExtension(v, extension);

                localPath = PathUtils.Combine(localRootPath, locPath, fileName);

                string previewSource = isReceive ? preview2xLeft : preview2xRight;
                // Removes the extension length plus the dot and appends the preview suffix. For a
                // received message, ".../IMG_1.jpeg" becomes
                // ".../IMG_1-preview_v2-l@2x~iphone.png" before it is hashed.
                string previewPath1 = path1.Remove(path1.Length - extension.Length - 1) + previewSource;

                previewPath = PathUtils.Combine(localRootPath, locPath, Path.ChangeExtension(HashHelper.ComputeSHA1(previewPath1, Encoding.Unicode, true), preview2xExtension));
                // When no 2x preview exists, the 1x jpg name is hashed instead; received messages
                // then take the left preview and set needFlipPreview.
                if (!File.Exists(previewPath))
                {
                    if (isReceive)
                    {
                        needFlipPreview = true;
                        previewSource = previewLeft;
                    }
                    else
                    {
                        previewSource = previewRight;
                    }

                    previewPath1 = path1.Remove(path1.Length - extension.Length - 1) + previewSource;
                    previewPath = PathUtils.Combine(localRootPath, locPath, Path.ChangeExtension(HashHelper.ComputeSHA1(previewPath1, Encoding.Unicode, true), preview1xExtension));
                }

                return true;
            }

            localPath = string.Empty;
            previewPath = string.Empty;
            return false;
        }

        /// <summary>
        /// Resolves a database attachment path to a backup file named by hash. The path is turned
        /// into a "MediaDomain-" file id and hashed with SHA-1 over UTF-8. The hash is looked up
        /// first directly under localRootPath, then in a subfolder named after its first two
        /// characters. Null or empty input, a missing file, or any exception gives false with empty
        /// outputs.
        /// </summary>
        public static bool DevicePathToLocalPath(string localRootPath, string dbPath, out string localPath, out string extension)
        {
            localPath = string.Empty;
            extension = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(dbPath))
                {
                    return false;
                }

                // The replacements must run in this order. "~/var/mobile/Library/..." loses its
                // whole prefix first, whereas removing "/var/mobile/" first would leave
                // "~Library/...", which the "~/" step no longer matches. For example,
                // "~/Library/SMS/Attachments/x.jpg" gives
                // "MediaDomain-Library/SMS/Attachments/x.jpg".
                string fileId = "MediaDomain-" + dbPath.Replace("~/var/mobile/", string.Empty).Replace(SMSUtils.VarMobilePath, string.Empty).Replace("~/", string.Empty);
                string sha1 = HashHelper.ComputeSHA1(fileId, Encoding.UTF8, true);
                string file = PathUtils.Combine(localRootPath, sha1);
                if (!File.Exists(file))
                {
                    file = PathUtils.Combine(localRootPath, sha1.Substring(0, 2), sha1);
                    if (!File.Exists(file))
                    {
                        return false;
                    }
                }

                localPath = file;
                // The extension comes from dbPath, since the backup file is named only by the
                // hash.
                extension = Path.GetExtension(dbPath).TrimStart('.');

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the blob for a message with exactly one file attachment. The GUID's UTF-8 bytes
        /// go between two fixed byte sequences, and no length is computed from the GUID. The
        /// capacity of 308 only presizes the list.
        /// </summary>
        public static byte[] GenerateAttachmentAttributedBody(string attachGuid)
        {
            List<byte> byteArr = new List<byte>(308);
            byteArr.AddRange(new byte[] {0x04, 0x0b, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D, 0x74, 0x79, 0x70, 0x65, 0x64,
                                0x81, 0xe8, 0x03, 0x84, 0x01, 0x40, 0x84, 0x84, 0x84, 0x19, 0x4e, 0x53, 0x4d, 0x75, 0x74,
                                0x61, 0x62, 0x6c, 0x65, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x64, 0x53,
                                0x74, 0x72, 0x69, 0x6e, 0x67, 0x00, 0x84, 0x84, 0x12, 0x4e, 0x53, 0x41, 0x74, 0x74, 0x72,
                                0x69, 0x62, 0x75, 0x74, 0x65, 0x64, 0x53, 0x74, 0x72, 0x69, 0x6e, 0x67, 0x00, 0x84, 0x84,
                                0x08, 0x4e, 0x53, 0x4f, 0x62, 0x6a, 0x65, 0x63, 0x74, 0x00, 0x85, 0x92, 0x84, 0x84, 0x84,
                                0x0F, 0x4e, 0x53, 0x4D, 0x75, 0x74, 0x61, 0x62, 0x6c, 0x65, 0x53, 0x74, 0x72, 0x69, 0x6e,
                                0x67, 0x01, 0x84, 0x84, 0x08, 0x4e, 0x53, 0x53, 0x74, 0x72, 0x69, 0x6E, 0x67, 0x01, 0x95,
                                0x84, 0x01, 0x2b, 0x03, 0xef, 0xbf, 0xbc, 0x86, 0x84, 0x02, 0x69, 0x49, 0x01, 0x01, 0x92,
                                0x84, 0x84, 0x84, 0x0C, 0x4E, 0x53, 0x44, 0x69, 0x63, 0x74, 0x69, 0x6f, 0x6E, 0x61, 0x72,
                                0x79, 0x00, 0x95, 0x84, 0x01, 0x69, 0x02, 0x92, 0x84, 0x98, 0x98, 0x22, 0x5F, 0x5F, 0x6B,
                                0x49, 0x4D, 0x46, 0x69, 0x6C, 0x65, 0x54, 0x72, 0x61, 0x6E, 0x73, 0x66, 0x65, 0x72, 0x47,
                                0x55, 0x49, 0x44, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D,
                                0x65, 0x86, 0x92, 0x84, 0x98, 0x98, 0x24 });

            byteArr.AddRange(Encoding.UTF8.GetBytes(attachGuid));

            byteArr.AddRange(new byte[] {0x86, 0x92, 0x84, 0x98, 0x98, 0x1D, 0x5F, 0x5F, 0x6B, 0x49, 0x4D, 0x4D, 0x65,
                                0x73, 0x73, 0x61, 0x67, 0x65, 0x50, 0x61, 0x72, 0x74, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62,
                                0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D, 0x65, 0x86, 0x92, 0x84, 0x84, 0x84, 0x08, 0x4E, 0x53,
                                0x4E, 0x75, 0x6D, 0x62, 0x65, 0x72, 0x00, 0x84, 0x84, 0x07, 0x4E, 0x53, 0x56, 0x61, 0x6C,
                                0x75, 0x65, 0x00, 0x95, 0x84, 0x01, 0x2A, 0x84, 0x9B, 0x9B, 0x00, 0x86, 0x86, 0x86 });

            return byteArr.ToArray();
        }


        /// <summary>
        /// Writes a length in one of three forms. Up to 127 it is a single byte; from 128 to 32767
        /// it is 0x81 followed by two little-endian bytes; above that it is 0x82 followed by four
        /// little-endian bytes. For 200 this writes 0x81, 0xC8, 0x00.
        /// </summary>
        private static void AddStrLength(List<byte> byteList, int value)
        {
            if (value > 32767)
            {
                byteList.Add(0x82);
                byteList.Add((byte)value);
                byteList.Add((byte)(value >> 8));
                byteList.Add((byte)(value >> 16));
                byteList.Add((byte)(value >> 24));
            }
            else if (value > 127)
            {
                byteList.Add(0x81);
                byteList.Add((byte)value);
                byteList.Add((byte)(value >> 8));
            }
            else
            {
                byteList.Add((byte)value);
            }
        }

        /// <summary>
        /// Builds the blob for a whole attachment list. A single file attachment delegates to the
        /// GUID overload, and a single text entry is archived with NSArchiver from its Title, or
        /// gives null when the title is empty. Any other count builds the blob piece by piece: a
        /// fixed header, the length-prefixed content run, then per-entry records. The bytes of each
        /// record depend on whether the list starts with text (isCombine), on the entry's position,
        /// and on isLowVer.
        /// </summary>
        public static byte[] GenerateAttachmentAttributedBody(AttachmentList attachs)
        {
            bool isLowVer = attachs.SmsItem.Thread.Owner.Device.Version.Major < 6;
            // valVal is fixed from the device version before the loop below, so clearing isLowVer
            // in that loop does not change it.
            byte valVal = (byte)(isLowVer ? 0x97 : 0x98);
            List<string> guids = new List<string>();
            foreach (Attachment att in attachs)
            {
                if (att.IsFile)
                {
                    guids.Add(att.Guid);
                }
                else
                {
                    // Any text entry forces the newer layout, so isLowVer stays true only on iOS
                    // below 6 when every entry is a file.
                    isLowVer = false;
                }
            }

            int attachCount = attachs.Count;
            int guidCount = guids.Count;
            // attachCount == 1 with guidCount == 1 means the sole entry is a file.
            if (attachCount == 1 && guidCount == 1)
            {
                return GenerateAttachmentAttributedBody(guids[0]);
            }
            else if (attachCount == 1)
            {
                string title = attachs[0].Title;
                if (!string.IsNullOrEmpty(title))
                {
                    NSArchiver nsArchiver = new NSArchiver();
                    nsArchiver.Add(title);
                    return nsArchiver.GetAttributeBody;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                List<byte> byteArr = new List<byte>();
                byteArr.AddRange(new byte[] {0x04, 0x0b, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D, 0x74, 0x79, 0x70, 0x65, 0x64,
                                0x81, 0xe8, 0x03, 0x84, 0x01, 0x40, 0x84, 0x84, 0x84, 0x19, 0x4e, 0x53, 0x4d, 0x75, 0x74,
                                0x61, 0x62, 0x6c, 0x65, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x64, 0x53,
                                0x74, 0x72, 0x69, 0x6e, 0x67, 0x00, 0x84, 0x84, 0x12, 0x4e, 0x53, 0x41, 0x74, 0x74, 0x72,
                                0x69, 0x62, 0x75, 0x74, 0x65, 0x64, 0x53, 0x74, 0x72, 0x69, 0x6e, 0x67, 0x00, 0x84, 0x84,
                                0x08, 0x4e, 0x53, 0x4f, 0x62, 0x6a, 0x65, 0x63, 0x74, 0x00, 0x85, 0x92, 0x84, 0x84, 0x84,
                                0x0F, 0x4e, 0x53, 0x4D, 0x75, 0x74, 0x61, 0x62, 0x6c, 0x65, 0x53, 0x74, 0x72, 0x69, 0x6e,
                                0x67, 0x01, 0x84, 0x84, 0x08, 0x4e, 0x53, 0x53, 0x74, 0x72, 0x69, 0x6E, 0x67, 0x01, 0x95,
                                0x84, 0x01, 0x2b });

                // The content run holds one fixed three-byte marker per file and the UTF-8 bytes
                // of each text title. AddStrLength then writes the run's byte count before it, so
                // two files and the title "hi" give a run of 8 bytes.
                List<byte> strBytes = new List<byte>();
                foreach (Attachment att in attachs)
                {
                    if (att.IsFile)
                    {
                        strBytes.AddRange(new byte[] { 0xef, 0xbf, 0xbc });
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(att.Title))
                        {
                            strBytes.AddRange(Encoding.UTF8.GetBytes(att.Title));
                        }
                    }
                }

                var strLeng = strBytes.Count;
                AddStrLength(byteArr, strLeng);
                byteArr.AddRange(strBytes);

                {
                    var attach = (Attachment)attachs[0];
                    
                    byteArr.AddRange(new byte[] { 0x86, 0x84, 0x02, 0x69, 0x49, 0x01 });
                    int titleLen = 0;
                    // The first entry decides the layout: isCombine when it is text. Because any
                    // text entry clears isLowVer, isLowVer is always false whenever isCombine is
                    // true.
                    bool isCombine = !attach.IsFile;
                    if (isCombine)
                    {
                        if (attach.Title != null)
                        {
                            // Title.Length counts UTF-16 chars, not the UTF-8 bytes written in the
                            // run above; a leading file uses 1.
                            titleLen = attach.Title.Length;
                        }
                    }
                    else
                    {
                        titleLen = 1;
                    }

                    AddStrLength(byteArr, titleLen);

                    byteArr.AddRange(new byte[] { 0x92, 0x84, 0x84, 0x84, 0x0C, 0x4E, 0x53, 0x44, 0x69, 0x63, 0x74, 0x69, 0x6F, 0x6E, 0x61, 0x72, 0x79, 0x00, 0x95, 0x84, 0x01, 0x69});
                    if (isCombine)
                    {
                        byteArr.AddRange(new byte[] { 0x01, 0x92, 0x84, 0x98, 0x98, 0x1D, 0x5F, 0x5F, 0x6B, 0x49, 0x4D, 0x4D, 0x65, 0x73, 0x73, 0x61, 0x67, 0x65, 0x50, 0x61, 0x72, 0x74, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D, 0x65, 0x86, 0x92, 0x84, 0x84, 0x84, 0x08, 0x4E, 0x53, 0x4E, 0x75, 0x6D, 0x62, 0x65, 0x72, 0x00, 0x84, 0x84, 0x07, 0x4E, 0x53, 0x56, 0x61, 0x6C, 0x75, 0x65, 0x00, 0x95, 0x84, 0x01, 0x2A, 0x84, 0x9B, 0x9B, 0x00, 0x86, 0x86, 0x99, 0x02, 0x01, 0x92, 0x84, 0x9A, 0x9B });
                    }
                    else
                    {
                        byteArr.AddRange(new byte[] { 0x02, 0x92, 0x84, 0x98, 0x98, 0x22, 0x5F, 0x5F, 0x6B, 0x49, 0x4D, 0x46, 0x69, 0x6C, 0x65, 0x54, 0x72, 0x61, 0x6E, 0x73, 0x66, 0x65, 0x72, 0x47, 0x55, 0x49, 0x44, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D, 0x65, 0x86, 0x92, 0x84, valVal, 0x98, 0x24 });
                    }

                    // i is the position of every entry. k counts entries fully written in this
                    // loop, so it stays 0 through a leading text entry, which was covered before
                    // the loop.
                    int k = 0;
                    int i = 0;
                    bool preIsText = false;
                    foreach (Attachment att in attachs)
                    {
                        if (att.IsFile)
                        {
                            // In the combined layout, the first file written (k still 0) opens its
                            // GUID record here. When the list starts with a file, that record was
                            // opened before the loop, so i == 0 adds nothing here. Later files (i
                            // > 0) add a shorter linking sequence.
                            if (isCombine && k == 0)
                            {
                                byteArr.AddRange(new byte[] { 0x02, 0x92, 0x84, 0x98, 0x98, 0x22, 0x5F, 0x5F, 0x6B, 0x49, 0x4D, 0x46, 0x69, 0x6C, 0x65, 0x54, 0x72, 0x61, 0x6E, 0x73, 0x66, 0x65, 0x72, 0x47, 0x55, 0x49, 0x44, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D, 0x65, 0x86, 0x92, 0x84, valVal, 0x98, 0x24 });
                            }
                            else if (i > 0)
                            {
                                if (isCombine)
                                {
                                    byteArr.AddRange(new byte[] { 0x01, 0x92, 0x84, 0x9A, 0x9B, 0x02, 0x92, 0xA1, 0x92, 0x84, valVal, 0x98, 0x24 });
                                }
                                else
                                {
                                    byteArr.AddRange(new byte[] { 0x01, 0x92, 0x84, 0x9A, 0x9B, 0x02, 0x92, 0x9B, 0x92, 0x84, valVal, 0x98, 0x24 });
                                }
                            }

                            byteArr.AddRange(Encoding.UTF8.GetBytes(att.Guid));
                            // After a GUID at i > 0, the closing bytes differ between the old
                            // layout, the combined layout and the plain file layout.
                            if (i > 0)
                            {
                                if (isLowVer)
                                {
                                    byteArr.AddRange(new byte[] { 0x86, 0x92, 0x9D, 0x92, 0x9E });
                                }
                                else if (isCombine)
                                {
                                    byteArr.AddRange(new byte[] { 0x86, 0x92, 0x9B, 0x92, 0x84, 0x9D, 0x9E, 0x9F, 0x9B });
                                }
                                else
                                {
                                    byteArr.AddRange(new byte[] { 0x86, 0x92, 0x9D, 0x92, 0x84, 0x9F, 0x9E, 0xA1, 0x9B });
                                }
                            }

                            // Only the leading file of a file-first list writes the closing
                            // attribute block here, and the old layout also closes it with 0x00
                            // 0x86.
                            if (!isCombine && i == 0)
                            {
                                byteArr.AddRange(new byte[] { 0x86, 0x92, 0x84, 0x98, 0x98, 0x1D, 0x5F, 0x5F, 0x6B, 0x49, 0x4D, 0x4D, 0x65, 0x73, 0x73, 0x61, 0x67, 0x65, 0x50, 0x61, 0x72, 0x74, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D, 0x65, 0x86, 0x92, 0x84, 0x84, 0x84, 0x08, 0x4E, 0x53, 0x4E, 0x75, 0x6D, 0x62, 0x65, 0x72, 0x00, 0x84, 0x84, 0x07, 0x4E, 0x53, 0x56, 0x61, 0x6C, 0x75, 0x65, 0x00, 0x95, 0x84, 0x01, 0x2A, 0x84, 0x9B, 0x9B });
                                if (isLowVer)
                                {
                                    byteArr.AddRange(new byte[] { 0x00, 0x86 });
                                }
                            }
                        }
                        else
                        {
                            if (i > 0)
                            {
                                var titleLen1 = att.Title == null ? 0 : att.Title.Length;
                                // This handles a text of over 127 chars, whose length AddStrLength
                                // writes in more than one byte, following a file in the combined
                                // layout. The last 14 bytes are dropped and rewritten. Those 14
                                // are exactly what a non-last file at i > 0 wrote after its GUID
                                // in that layout: 9 bytes, the index byte, then 4 continuation
                                // bytes.
                                if (isCombine && !preIsText && titleLen1 > 127)
                                {
                                    byteArr.RemoveRange(byteArr.Count - 14, 14);

                                    byteArr.AddRange(new byte[] { 0x86, 0x92, 0x84, 0x98, 0x98, 0x1D, 0x5F, 0x5F, 0x6B, 0x49, 0x4D, 0x4D, 0x65, 0x73, 0x73, 0x61, 0x67, 0x65, 0x50, 0x61, 0x72, 0x74, 0x41, 0x74, 0x74, 0x72, 0x69, 0x62, 0x75, 0x74, 0x65, 0x4E, 0x61, 0x6D, 0x65 });
                                    byteArr.AddRange(new byte[] { 0x86, 0x92, 0x84, 0x9D, 0x9E, 0x9F, 0x9B, (byte)(i - 1), 0x86, 0x86, 0x99, (byte)(i + 1) });
                                }

                                AddStrLength(byteArr, titleLen1);

                                if (isCombine)
                                {
                                    byteArr.AddRange(new byte[] { 0x92, 0x84, 0x9A, 0x9B, 0x01, 0x92, 0x9B, 0x92, 0x84, 0x9D, 0x9E, 0x9F, 0x9B });
                                }
                                else
                                {
                                    byteArr.AddRange(new byte[] { 0x92, 0x84, 0x9A, 0x9B, 0x01, 0x92, 0x9D, 0x92, 0x84, 0x9F, 0x9E, 0xA1, 0x9B });
                                }
                            }
                            else
                            {
                                // A text entry at position 0 was already covered by the content
                                // run and the block before the loop, so only i and preIsText
                                // advance.
                                preIsText = !att.IsFile;
                                ++i;
                                continue;
                            }
                        }

                        // The newer layouts end each record with the entry's index as one byte;
                        // the old layout omits it.
                        if (!isLowVer)
                        {
                            byteArr.Add((byte)i);
                        }

                        // A non-last entry links to the next with the index i + 2. The last entry
                        // closes with two 0x86 bytes in the old layout and three otherwise.
                        if (i < attachCount - 1)
                        {
                            if (isLowVer)
                            {
                                byteArr.AddRange(new byte[] { 0x86, 0x99, (byte)(i + 2) });
                            }
                            else
                            {
                                byteArr.AddRange(new byte[] { 0x86, 0x86, 0x99, (byte)(i + 2) });
                            }
                        }
                        else
                        {
                            if (isLowVer)
                            {
                                byteArr.AddRange(new byte[] { 0x86, 0x86 });
                            }
                            else
                            {
                                byteArr.AddRange(new byte[] { 0x86, 0x86, 0x86 });
                            }
                        }

                        preIsText = !att.IsFile;
                        ++k;
                        ++i;
                    }

                    return byteArr.ToArray();
                }
            }
        }

        /// <summary>
        /// Builds the list blob of file GUIDs only; text entries are ignored. No files gives null,
        /// and one file goes to GenerateOneAttachmentInfo. For several files, AddStrLength writes
        /// the count, then each GUID follows as one length byte and its UTF-8 bytes, with a fixed
        /// 5-byte separator before every GUID after the first and two closing bytes at the end.
        /// </summary>
        public static byte[] GenerateAttachmentInfo(AttachmentList attachments)
        {
            List<string> guids = new List<string>();
            foreach (Attachment att in attachments)
            {
                if (att.IsFile)
                {
                    guids.Add(att.Guid);
                }
            }

            int count = guids.Count;
            if (count == 0)
            {
                return null;
            }
            else if (count == 1)
            {
                return GenerateOneAttachmentInfo(guids[0]);
            }

            List<byte> byteArr = new List<byte>();

            byte[] arr = new byte[] {
                            0x04, 0x0b, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D, 0x74, 0x79, 0x70, 0x65, 0x64, 0x81, 0xe8,
                            0x03, 0x84, 0x01, 0x40, 0x84, 0x84, 0x84, 0x07, 0x4e, 0x53, 0x41, 0x72, 0x72, 0x61, 0x79,
                            0x00, 0x84, 0x84, 0x08, 0x4e, 0x53, 0x4f, 0x62, 0x6a, 0x65, 0x63, 0x74, 0x00, 0x85, 0x84,
                            0x01, 0x69 };
            byteArr.AddRange(arr);

            AddStrLength(byteArr, count);

            byteArr.AddRange(new byte[] { 0x92, 0x84, 0x84, 0x84, 0x08, 0x4e, 0x53, 0x53, 0x74, 0x72, 0x69, 0x6e, 0x67 });

            byteArr.AddRange(new byte[] { 0x01, 0x94, 0x84, 0x01, 0x2b });

            int i = 0;
            foreach (string guid in guids)
            {
                if (i > 0)
                {
                    byteArr.AddRange(new byte[] { 0x86, 0x92, 0x84, 0x96, 0x97 });
                }

                var strBytes = Encoding.UTF8.GetBytes(guid);
                // This length is a single byte cast from the UTF-8 byte count, unlike the count
                // above, which goes through AddStrLength.
                byteArr.Add((byte)strBytes.Length);

                byteArr.AddRange(strBytes);

                ++i;
            }

            byteArr.AddRange((new byte[] { 0x86, 0x86}));

            return byteArr.ToArray();
        }

        /// <summary>
        /// Single-GUID variant: a fixed header, the GUID's UTF-8 bytes, and two closing bytes, with
        /// no length computed here.
        /// </summary>
        public static byte[] GenerateOneAttachmentInfo(string guid)
        {
            List<byte> byteArr = new List<byte>();

            byte[] arr = new byte[] {
                            0x04, 0x0b, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D, 0x74, 0x79, 0x70, 0x65, 0x64, 0x81, 0xe8,
                            0x03, 0x84, 0x01, 0x40, 0x84, 0x84, 0x84, 0x0e, 0x4E, 0x53, 0x4D, 0x75, 0x74, 0x61, 0x62,
                            0x6c, 0x65, 0x41, 0x72, 0x72, 0x61, 0x79, 0x00, 0x84, 0x84, 0x07, 0x4E, 0x53, 0x41, 0x72,
                            0x72, 0x61, 0x79, 0x00, 0x84, 0x84, 0x08, 0x4E, 0x53, 0x4F, 0x62, 0x6a, 0x65, 0x63, 0x74,
                            0x00, 0x85, 0x84, 0x01, 0x69, 0x01, 0x92, 0x84, 0x84, 0x84, 0x0F, 0x4E, 0x53, 0x4D, 0x75,
                            0x74, 0x61, 0x62, 0x6c, 0x65, 0x53, 0x74, 0x72, 0x69, 0x6e, 0x67, 0x01, 0x84, 0x84, 0x08,
                            0x4E, 0x53, 0x53, 0x74, 0x72, 0x69, 0x6E, 0x67, 0x01, 0x95, 0x84, 0x01, 0x2b, 0x24 };

            byteArr.AddRange(arr);
            var guidBytes = Encoding.UTF8.GetBytes(guid);
            byteArr.AddRange(guidBytes);

            arr = new byte[] { 0x86, 0x86 };
            byteArr.AddRange(arr);

            return byteArr.ToArray();
        }

        /// <summary>
        /// Adds or removes the region's dialling prefix. The number is returned unchanged when it
        /// is null or empty, when the region is not in the table, or when it contains anything but
        /// digits after an optional leading "+". The region code is upper-cased, so "us" and "US"
        /// match.
        /// </summary>
        public static string ActionCultureNum(string cultrue, string number, bool needShortNum)
        {
            var result = number;
            // The tests short-circuit, so an empty number returns before cultrue is read; with a
            // non-empty number, a null cultrue throws at ToUpper. The pattern also accepts a bare
            // "+".
            if (string.IsNullOrEmpty(result) || !cultrueDic.ContainsKey(cultrue.ToUpper()) || !Regex.IsMatch(result, "^\\+?[0-9]*$"))
            {
                return result;
            }

            var prefix = cultrueDic[cultrue.ToUpper()];

            // When needShortNum is true, the prefix is added to a number without "+", so ("us",
            // "5551234") gives "+15551234". A number already starting with "+" is left alone, even
            // if it carries another region's prefix.
            if (needShortNum)
            {
                if (!result.StartsWith("+"))
                {
                    result = prefix + result;
                }
            }
            else
            {
                // Otherwise a matching prefix is stripped, so ("us", "+15551234") gives "5551234".
                // Numbers without that exact prefix, including ones without "+", are returned
                // unchanged.
                if (result.StartsWith(prefix))
                {
                    result = number.Substring(prefix.Length);
                }
            }

            return result;
        }
    }
}
