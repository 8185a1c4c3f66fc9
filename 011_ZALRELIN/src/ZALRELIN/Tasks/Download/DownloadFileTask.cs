using System;
using System.IO;
using System.Net;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Tasks.Download
{
    /// <summary>
    /// What to do with a file that is already where a download goes: download it again over it,
    /// or only when the server's copy is newer than the file's last write time.
    /// </summary>
    public enum DownloadFileExistBehavior
    {
        Overlap,
        OverWrite = Overlap,
        CompareLastWriteTime,
    }

    public interface IDownloadFileTask : IAsyncTask
    {
        /// <summary>The full path of the downloaded file.</summary>
        string DestFileName { get; }
    }

    /// <summary>
    /// Downloads a URL into a file of a folder (named after the URL when no name is given),
    /// reporting progress as it reads; the file is written under a temporary name and put in place
    /// only when the download is whole.
    /// </summary>
    public class DownloadFileTask : AsyncTask, IDownloadFileTask
    {
        private readonly string url;
        private readonly string destFileName;
        private readonly DownloadFileExistBehavior existBehavior;

        public DownloadFileTask(string destDirectory, string destFileName, string url, string reserved,
            DownloadFileExistBehavior existBehavior, string downloadToName)
        {
            this.url = url;
            if (string.IsNullOrEmpty(destFileName))
            {
                destFileName = Path.GetFileName(new Uri(url).AbsolutePath);
            }
            this.destFileName = Path.Combine(destDirectory, destFileName);
            this.existBehavior = existBehavior;
        }

        public string DestFileName
        {
            get { return destFileName; }
        }

        protected override bool OnWork(object workUserState)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destFileName));
            FileInfo existing = new FileInfo(destFileName);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (existing.Exists && existBehavior == DownloadFileExistBehavior.CompareLastWriteTime)
            {
                request.IfModifiedSince = existing.LastWriteTimeUtc;
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                HttpWebResponse notModified = e.Response as HttpWebResponse;
                if (notModified != null && notModified.StatusCode == HttpStatusCode.NotModified)
                {
                    notModified.Close();
                    return true;
                }
                throw;
            }

            string tempFileName = destFileName + ".download";
            using (response)
            using (Stream source = response.GetResponseStream())
            using (FileStream target = File.Create(tempFileName))
            {
                long total = response.ContentLength;
                long done = 0;
                byte[] buffer = new byte[64 * 1024];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (IsCancelled)
                    {
                        break;
                    }
                    target.Write(buffer, 0, read);
                    done += read;
                    if (total > 0)
                    {
                        OnProgress((int)Math.Min(99, done * 100 / total));
                    }
                }
            }
            if (IsCancelled)
            {
                File.Delete(tempFileName);
                return false;
            }
            if (File.Exists(destFileName))
            {
                File.Delete(destFileName);
            }
            File.Move(tempFileName, destFileName);
            return true;
        }
    }

    /// <summary>
    /// Device pictures kept in a cache folder under a name made from their URL.
    /// </summary>
    public static class DownloadImageFileTask
    {
        public static IDownloadFileTask Get(string cacheDirectory, string url, DownloadFileExistBehavior existBehavior, string downloadToName)
        {
            return new DownloadFileTask(cacheDirectory, Path.GetFileName(GetImageCacheFilePath(url, cacheDirectory)), url,
                string.Empty, existBehavior, downloadToName);
        }

        public static string GetImageCacheFilePath(string url, string cacheDirectory)
        {
            Uri uri;
            string extension = Path.GetExtension(Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url);
            return Path.Combine(cacheDirectory, HashHelper.ComputeMD5(url, Encoding.UTF8, false) + extension);
        }
    }

    /// <summary>
    /// The program's downloads; Tasks.Add makes a download for its caller to run.
    /// </summary>
    public class DownloadServices
    {
        public static readonly DownloadServices Instance = new DownloadServices();

        private readonly DownloadTaskList tasks = new DownloadTaskList();

        public DownloadTaskList Tasks
        {
            get { return tasks; }
        }

        public class DownloadTaskList
        {
            public IDownloadFileTask Add(string destDirectory, string destFileName, string url, string reserved,
                DownloadFileExistBehavior existBehavior, string downloadToName)
            {
                return new DownloadFileTask(destDirectory, destFileName, url, reserved, existBehavior, downloadToName);
            }
        }
    }
}
