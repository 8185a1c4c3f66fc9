/*
 * Data records for iOS messages: attachments, single messages and conversation threads.
 * IOSAttachmentRecord's two From methods fill the shared attachment fields and give each
 * attachment a fresh uppercase GUID. One works from a caller-supplied name and types, the other
 * from a file path. IOSSmsRecord and IOSThreadRecord are plain field holders layered on the shared
 * SMS and thread records.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Base
{
    public class IOSAttachmentRecord : BaseAttachmentRecord
    {
        public string guid;    //guid 不能为空；唯一；在首次发送的时候就需要指定，所以需要在这里初始化；
        public string localPath;    //在本地的全路径
        public bool needFlipPreview;	// 是否需要旋转短信预览
        public string locpreviewPath; //设备预览图片本地的全路径
        public string previewPath;//设备预览图片
       

        /// <summary>
        /// The steps run in order: clean the name, cut it to 100 characters, take the extension
        /// from the result, fill mimeType from that extension only when none was passed, then set
        /// mediaType from the MIME type only when Unknown was passed. Example: "Photo.JPG" with an
        /// empty MIME type gives extension "JPG" and the MIME type looked up for "JPG". Path, times
        /// and size are left as they were.
        /// </summary>
        public void From(string title,  string fileName, string mimeType,MediaType mediaType)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                 fileName= System.IO.PathUtils.ReplaceFileNameInvalidChars(fileName);
                //在IOS一代传输时文件名不能超过100；
                if (fileName.Length > 100)
                {
                    fileName = fileName.Substring(0, 100);
                }
            }
            // 文件名
            string ext;
            // Read from the cleaned and possibly shortened name, so a long name's extension comes
            // from its first 100 characters.
            ext = System.IO.UnixPath.GetExtension(fileName);
            ext = ext.TrimStart('.');
            if (string.IsNullOrEmpty(mimeType))
            {
                mimeType = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(ext);
            }

            if (mediaType == MediaType.Unknown)
            {
                // 设置类型
                mediaType = MediaTypeHelper.MediaTypeByMimeType(mimeType);
            }
            // Each call makes a new GUID in hyphenated form and uppercases it. Calling From again
            // replaces the earlier guid.
            this.guid = Guid.NewGuid().ToString().ToUpper();
            this.text = title;
            this.fileName = fileName;
            this.mediaType = mediaType;
            this.mimeType = mimeType;
            this.extension = ext;
        }

        /// <summary>
        /// Replaces invalid path characters with spaces in a copy of the path. The copy supplies
        /// text, fileName and extension, while path keeps the original filePath. MIME and media
        /// type come from the extension, both times are set to the local current time, and fileSize
        /// is set to 0 rather than read from disk.
        /// </summary>
        public void From(string filePath)
        {
            string newName = System.IO.PathUtils.ReplacePathInvalidChars(filePath, ' ');
            this.guid = Guid.NewGuid().ToString().ToUpper();
            this.text = System.IO.UnixPath.GetFileName(newName);
            this.fileName = System.IO.UnixPath.GetFileName(newName);
            this.path = filePath;

            string ext = System.IO.UnixPath.GetExtension(newName).TrimStart('.');
            this.extension = ext;
            this.mimeType = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(ext);
            this.mediaType = MediaTypeHelper.MediaTypeByMimeType(this.mimeType);
            this.modifiedTime = this.createTime = DateTime.Now;
            this.fileSize = 0;
        }
    }

	/// <summary>
    /// iOS的数据库信息结构体。
    /// </summary>
    public class IOSSmsRecord : BaseBaseSmsRecord
    {
        public Int32 handle_id;    //号码
        public Int32 chat_id;    //所属的会话的ID
        public Int32 error;
		public String guid;    //guid 不能为空；唯一；在首次发送的时候就需要指定，所以需要在这里初始化；
        public DateTime readTime;    //read time
        public DateTime deliveredTime;    //delivered time
        public Byte[] attributedBody;
        public Byte[] attachmentInfo;
    }

    public class IOSThreadRecord : BaseThreadRecord
    {
        public String snippet;
		public Boolean ismadrid;
		
		//IOS6 
		public String roomName;
        public String chatId;
        public String group_id;
        public String accountId;
        public String accountLogin;
        /// <summary>
        /// Starts as an empty list rather than null, so ids can be added without a null check.
        /// </summary>
        public List<Int32> Ids = new List<int>();
    }
}
