/*
 * Performs file and media operations on a device. Long-running operations (transfers and
 * thumbnails among them) are built as task objects, queued on taskQueue and returned at once as
 * MMK handles. Queries such as properties, MD5, listings and removal send a request through
 * device.PC via OL and block on FE until it completes or the given wait passes. Listings collect
 * their nodes in a ListRequestState through OnFileListResponse. Media types come from three static
 * extension tables that the static constructor fills once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    internal class YI : HMH, AJ, BJ
    {
        /// <summary>
        /// The extension tables ff, fg and fh are read only by VB(string), which tries fg first,
        /// then ff, then fh.
        /// </summary>
        public static string[] ff;

        public static string[] fg;

        public static string[] fh;

        private UF device;

        /// <summary>
        /// One instance is shared by every YI and returned through UB.
        /// </summary>
        private static YI.PathHelper pathHelper;

        /// <summary>
        /// Each queuing method hands its task to DB and returns that same task, so the caller
        /// tracks progress through the returned handle.
        /// </summary>
        private readonly TMK taskQueue = new KNK();

        private readonly TMK auxiliaryQueue = new KNK();

        internal YI(UF device)
        {
            this.device = device;
        }

        /// <summary>
        /// Runs once before YI is first used, so the tables are full before any VB(string) call.
        /// </summary>
        static YI()
        {
            string[] videoList = new string[24];
            videoList[0] = UN.I(3832);
            videoList[1] = UN.I(3839);
            videoList[2] = UN.I(3846);
            videoList[3] = UN.I(3855);
            videoList[4] = UN.I(3862);
            videoList[5] = UN.I(3869);
            videoList[6] = UN.I(3876);
            videoList[7] = UN.I(3883);
            videoList[8] = UN.I(3890);
            videoList[9] = UN.I(3897);
            videoList[10] = UN.I(3904);
            videoList[11] = UN.I(3911);
            videoList[12] = UN.I(3918);
            videoList[13] = UN.I(3925);
            videoList[14] = UN.I(3930);
            videoList[15] = UN.I(3939);
            videoList[16] = UN.I(3946);
            videoList[17] = UN.I(3953);
            videoList[18] = UN.I(3962);
            videoList[19] = UN.I(3969);
            videoList[20] = UN.I(3974);
            videoList[21] = UN.I(3981);
            videoList[22] = UN.I(3986);
            videoList[23] = UN.I(3997);
            YI.ff = videoList;
            string[] audioList = new string[21];
            audioList[0] = UN.I(4004);
            audioList[1] = UN.I(4011);
            audioList[2] = UN.I(4018);
            audioList[3] = UN.I(4025);
            audioList[4] = UN.I(4032);
            audioList[5] = UN.I(4041);
            audioList[6] = UN.I(4048);
            audioList[7] = UN.I(4053);
            audioList[8] = UN.I(4062);
            audioList[9] = UN.I(4069);
            audioList[10] = UN.I(4076);
            audioList[11] = UN.I(4083);
            audioList[12] = UN.I(4090);
            audioList[13] = UN.I(4097);
            audioList[14] = UN.I(4104);
            audioList[15] = UN.I(4111);
            audioList[16] = UN.I(4118);
            audioList[17] = UN.I(4125);
            // This key is the same one used at index 1 of the video table; because fg is checked
            // first, that extension is reported as audio.
            audioList[18] = UN.I(3839);
            audioList[19] = UN.I(4132);
            audioList[20] = UN.I(4137);
            YI.fg = audioList;
            YI.fh = new string[]
            {
                UN.I(4144),
                UN.I(4151),
                UN.I(4160),
                UN.I(4169),
                UN.I(4176),
                UN.I(4183)
            };
            YI.pathHelper = new YI.PathHelper();
        }

        public MMK I(string filePath, ZYJ handler, BKK callback, object userState)
        {
            TK TK = new TK(this.device, handler, filePath, callback, userState);
            // DB's result is not checked, so the task is returned whether or not the queue
            // accepted it.
            this.taskQueue.DB(TK);
            return TK;
        }

        public MMK Z(string filePath, VYJ handler, BKK callback, object userState)
        {
            ZK ZK = new ZK(this.device, filePath, handler, callback, userState);
            bool flag = this.taskQueue.DB(ZK);
            return ZK;
        }

        public MMK VB(ZYJ handler, int index, BKK callback, object userState)
        {
            // This task gets no file path; it is identified only by the index argument.
            UK UK = new UK(this.device, handler, null, index, callback, userState);
            this.taskQueue.DB(UK);
            return UK;
        }

        public MMK AB(string filePath, ZYJ handler, BKK callback, object userState)
        {
            VK vK = new VK(this.device, handler, filePath, callback, userState);
            bool flag = this.taskQueue.DB(vK);
            return vK;
        }

        public MMK BB(string filePath, ZYJ handler, ZALRELIN.Device.Android.Protocols.Packets.AppInstallLocation location, BKK callback, object userState)
        {
            XK xK = new XK(this.device, handler, filePath, location, callback, userState);
            this.taskQueue.DB(xK);
            return xK;
        }

        public MMK CB(string filePath, ZYJ handler, BKK callback, object userState)
        {
            WK wK = new WK(this.device, handler, filePath, callback, userState);
            bool flag = this.taskQueue.DB(wK);
            return wK;
        }

        public Stream DB(string filePath, PUK mode, FileOptions options)
        {
            // Opens the stream through GL.I on device.PC, passing 60000, the same figure several
            // methods below give FE.
            return GL.I(this.device.PC, filePath, mode, options, 60000, null, YN.I);
        }

        public MediaType VB(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return MediaType.mediatype_unknown;
            }
            // The extension loses its leading dots and is upper-cased with the current culture;
            // for example, "/sdcard/clip.Mp4" yields "MP4", which OO.I then compares with each
            // table entry.
            string extension = Path.GetExtension(filePath).TrimStart(new char[]
            {
                '.'
            }).ToUpper();
            if (Array.Exists<string>(YI.fg, item => OO.I(item, extension)))
            {
                return MediaType.mediatype_audio;
            }
            if (Array.Exists<string>(YI.ff, item => OO.I(item, extension)))
            {
                return MediaType.mediatype_video;
            }
            if (Array.Exists<string>(YI.fh, item => OO.I(item, extension)))
            {
                return MediaType.mediatype_image;
            }
            return MediaType.mediatype_unknown;
        }

        public MMK EB(int index, Size size, string filePath, VYJ handler, MediaType mediaType, BKK callback, object userState)
        {
            AL aL = new AL(this.device, index, filePath, handler, mediaType, size, callback, userState);
            bool flag = this.taskQueue.DB(aL);
            return aL;
        }

        public MMK EB(VYJ handler, string filePath, Size size, BKK callback, object userState)
        {
            MediaType mediaType = this.VB(filePath);
            // The media type is derived from the path, and index 0 is always used.
            return this.EB(0, size, filePath, handler, mediaType, callback, userState);
        }

        public MMK FB(string directory, string keyword, BKK callback, WMH pageHandler, object userState)
        {
            // Results arrive in pages of 50; OnSearchResponse turns each page into a list of path
            // strings.
            return OL.I(this.device.PC, 50, directory, keyword, new IQResponseEventHandler(this.OnSearchResponse), pageHandler, callback, userState);
        }

        public bool GB(string filePath)
        {
            MMK mMK;
            // The request goes through A.I.I on the RYD's ZD.GU when device.AC.I is true, and
            // otherwise through OL.BB, the same call PB makes; the result is whatever FE(60000)
            // returns.
            if (this.device.AC.I)
            {
                mMK = A.I.I(((RYD)this.device.AC).ZD.GU, filePath, null, YN.I);
            }
            else
            {
                mMK = OL.BB(this.device.PC, filePath, ES.I);
            }
            return mMK.FE(60000);
        }

        public bool HB(string sourcePath, string targetPath)
        {
            MMK mMK = OL.I(this.device.PC, sourcePath, targetPath, ES.I);
            // Waits with FE(20000), a third of the figure that GB passes.
            return mMK.FE(20000);
        }

        public MMK IB(string sourcePath, string targetPath, bool overwrite, BKK callback, object userState)
        {
            HM PC = this.device.PC;
            int packetType = 1;
            int num;
            // The overwrite flag only selects the FileAction value sent: 48 when set, 49
            // otherwise. The request is sent by PC.FB and its handle is returned without waiting.
            if (overwrite)
            {
                num = 48;
            }
            else
            {
                num = 49;
            }
            return PC.FB(new IQPacket((IQPacketType)packetType, new CopyFileQuery((FileAction)num, sourcePath, targetPath)), callback, userState);
        }

        public bool JB(string filePath)
        {
            return this.LB(filePath) != FS.I;
        }

        public string KB(string filePath)
        {
            // md5 stays empty unless the handler sees a response state, so a null or empty path, a
            // failed request or an unfinished wait all yield an empty string; FE's result is not
            // checked.
            string md5 = string.Empty;
            if (!string.IsNullOrEmpty(filePath))
            {
                IQResponseEventHandler eventHandler = (sender, e) =>
                {
                    if (e.State == IQResponseType.response)
                    {
                        FileMd5Response response = e.GetResponse<FileMd5Response>();
                        md5 = response.MD5;
                    }
                };
                MMK mMK = OL.DB(this.device.PC, filePath, eventHandler);
                mMK.FE(60000);
            }
            return md5;
        }

        /// <summary>
        /// A ZI is returned only when FE succeeds and the response item exists with isexists set;
        /// every other case returns null.
        /// </summary>
        public JMH LB(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) == false)
            {
                JM jM = OL.CB(this.device.PC, filePath, ES.I);
                if (jM.FE())
                {
                    FilePropResponse filePropResponse = jM.OB.GetResponse<FilePropResponse>();
                    if (filePropResponse.item != null && filePropResponse.item.isexists)
                    {
                        return new ZI(filePropResponse.item);
                    }
                }
            }
            return null;
        }

        public long MB(string filePath)
        {
            JMH jMH = this.LB(filePath);
            if (jMH != null)
            {
                return jMH.AB;
            }
            // -1 means LB found no item, which differs from a real zero-length file.
            return -1L;
        }

        public bool NB(string filePath)
        {
            JM jM = OL.I(this.device.PC, filePath, null, null, YN.I);
            return jM.FE();
        }

        public JM NB(string filePath, IQResponseEventHandler handler, BKK callback, object userState)
        {
            JM jM = OL.I(this.device.PC, filePath, handler, callback, userState);
            return jM;
        }

        public bool OB(int mode, string filePath)
        {
            JM jM = OL.Z(this.device.PC, mode, filePath, ES.I);
            return jM.FE();
        }

        public bool PB(string filePath)
        {
            // Passes force as true, so the file listing check below is skipped.
            return this.PB(filePath, true);
        }

        public bool PB(string filePath, bool force)
        {
            // Without force, the call refuses and returns false when QB lists at least one file;
            // an LFE thrown by QB passes out of this method.
            if (!force)
            {
                JMH[] array = this.QB(filePath);
                if (array != null && array.Length > 0)
                {
                    return false;
                }
            }
            MMK mMK;
            if (this.device.AC.I)
            {
                mMK = A.I.Z(((RYD)this.device.AC).ZD.GU, filePath, null, YN.I);
            }
            else
            {
                mMK = OL.BB(this.device.PC, filePath, ES.I);
            }
            return mMK.FE();
        }

        public JMH[] QB(string directory)
        {
            List<ZI> list = new List<ZI>();
            YI.ListRequestState uI = new YI.ListRequestState(directory, list);
            // QB lists files only and passes false; RB lists directories and SB lists everything,
            // both passing true. All three use pages of 50.
            JM jM = OL.I(this.device.PC, 50, directory, FileSearchOption.file, false, new IQResponseEventHandler(this.OnFileListResponse), null, null, uI);
            // Only error code 6 becomes an LFE exception; any other failure returns whatever items
            // were collected, possibly none.
            if (!jM.FE() && uI.Response != null && uI.Response.ErrorCode == 6)
            {
                throw new LFE(uI.Response.ErrorText, uI.Response.ErrorCode);
            }
            return list.ToArray();
        }

        public JMH[] RB(string directory)
        {
            List<ZI> list = new List<ZI>();
            YI.ListRequestState uI = new YI.ListRequestState(directory, list);
            JM jM = OL.I(this.device.PC, 50, directory, FileSearchOption.dir, true, new IQResponseEventHandler(this.OnFileListResponse), null, null, uI);
            if (!jM.FE() && uI.Response != null && uI.Response.ErrorCode == 6)
            {
                throw new LFE(uI.Response.ErrorText, uI.Response.ErrorCode);
            }
            return list.ToArray();
        }

        public JMH[] SB(string directory)
        {
            List<ZI> list = new List<ZI>();
            YI.ListRequestState uI = new YI.ListRequestState(directory, list);
            JM jM = OL.I(this.device.PC, 50, directory, FileSearchOption.all, true, new IQResponseEventHandler(this.OnFileListResponse), null, null, uI);
            if (!jM.FE() && uI.Response != null && uI.Response.ErrorCode == 6)
            {
                throw new LFE(uI.Response.ErrorText, uI.Response.ErrorCode);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Every event is stored in Response, including ones that are not responses, so the
        /// ErrorCode check in QB, RB and SB sees the last event received.
        /// </summary>
        private void OnFileListResponse(object sender, IQResponseEventArgs e)
        {
            YI.ListRequestState uI = (YI.ListRequestState)e.UserState;
            uI.Response = e;
            if (e.State == IQResponseType.response)
            {
                FileResponse fileResponse = e.GetResponse<FileResponse>();
                if (fileResponse.items != null)
                {
                    foreach (FileResponse.FileNode fileNode in fileResponse.items)
                    {
                        // ParentPath lets ZI build each full path by joining the listed directory
                        // with the node name.
                        ZI item = new ZI(fileNode, uI.ParentPath);
                        uI.Items.Add(item);
                    }
                }
            }
        }

        private void OnSearchResponse(object sender, IQResponseEventArgs e)
        {
            // PageItems is left untouched when the state is not a response or the result has no
            // items.
            if (e.State == IQResponseType.response)
            {
                FileSearchResponse fileSearchResponse = e.GetResponse<FileSearchResponse>();
                if (fileSearchResponse.items != null)
                {
                    System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                    foreach (FileSearchResponse.SearchFileNode searchFileNode in fileSearchResponse.items)
                    {
                        arrayList.Add(searchFileNode.path);
                    }
                    e.PageItems = arrayList;
                }
            }
        }

        public bool TB(string filePath)
        {
            JMH jMH = this.LB(filePath);
            // True only when the path exists and its entry is a directory.
            return jMH != null && jMH.EB;
        }

        public IMH UB
        {
            get
            {
                return YI.pathHelper;
            }
        }

        /// <summary>
        /// Passed as the userState of a listing request, tying that request to its parent path, its
        /// result list and its last event.
        /// </summary>
        private class ListRequestState
        {
            public string ParentPath;

            public List<ZI> Items;

            public IQResponseEventArgs Response;

            public ListRequestState(string parentPath, List<ZI> items)
            {
                this.ParentPath = parentPath;
                this.Items = items;
            }
        }

        /// <summary>
        /// Joins paths with IN.I, the same helper ZI uses, and reports '/' as the separator.
        /// </summary>
        private class PathHelper : IMH
        {
            public string I(string basePath, string name)
            {
                return IN.I(basePath, name);
            }

            public char Z
            {
                get
                {
                    return '/';
                }
            }
        }
    }
}
