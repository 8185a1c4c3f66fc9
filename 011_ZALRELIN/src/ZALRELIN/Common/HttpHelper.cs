using System;
using System.IO;
using System.Net;
using System.Text;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Plain HTTP requests of the program (a version file, a small text answer).
    /// </summary>
    public class HttpHelper
    {
        private static readonly HttpHelper instance = new HttpHelper();

        public static HttpHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The body of a GET of url as text, or an empty string when the request fails or takes
        /// longer than timeout milliseconds.
        /// </summary>
        public string Get(string url, int timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    Encoding encoding = string.IsNullOrEmpty(response.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(response.CharacterSet);
                    using (StreamReader reader = new StreamReader(stream, encoding))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("HttpHelper.Get " + url, ex);
                return string.Empty;
            }
        }
    }
}
