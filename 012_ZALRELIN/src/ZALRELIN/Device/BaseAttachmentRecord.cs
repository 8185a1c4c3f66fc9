/*
 * Base attachment record: plain public fields for an attachment's id, path, name, extension, MIME
 * and media type, preview text, times and size, with no logic of its own.
 */
using System;

namespace ZALRELIN.Device
{
    public class BaseAttachmentRecord : DataRecord
    {
        public Int32 id;       //Id
        public string path;    //完整路径
        public string fileName;    //文件名
        public string extension;   //文件扩展名
        public string mimeType;    //MIME类型
        public string text;    //消息内容的简短描述，用于显示短信预览和彩信附件显示描述
        public DateTime createTime;    //创建时间
        public DateTime modifiedTime;  //修改时间
        public long fileSize;         //文件大小；
        public MediaType mediaType;    //类型

        public BaseAttachmentRecord()
        { }
    }
}
