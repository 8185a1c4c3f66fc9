using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZALRELIN.Device;

namespace ZALRELIN.Net
{
    /// <summary>
    /// A task that sends an HTTP request to a URL with parameters and reads a JSON object back.
    /// The request is a GET with every parameter in the query, or, when a parameter is to be
    /// posted, a multipart POST with the posted parameters (files among them) in its body. The
    /// task succeeds when the answer is a JSON object that CheckResponse accepts; the object is
    /// then in ResultObject.
    /// </summary>
    public class HttpRequestJsonTask : AsyncTask
    {
        private readonly string baseUrl;
        protected List<RequestParameter> parameters;
        private JObject resultObject;

        public HttpRequestJsonTask(string baseUrl, params RequestParameter[] parameters)
        {
            this.baseUrl = baseUrl;
            this.parameters = new List<RequestParameter>(parameters ?? new RequestParameter[0]);
        }

        public JObject ResultObject
        {
            get { return resultObject; }
        }

        /// <summary>
        /// The URL with the parameters that are not posted in its query; reqStep is the number of
        /// those, reqTotalStep the number of all parameters.
        /// </summary>
        public string BuildRequestUrl(out int reqStep, out int reqTotalStep)
        {
            StringBuilder url = new StringBuilder(baseUrl);
            char separator = baseUrl.IndexOf('?') < 0 ? '?' : '&';
            reqStep = 0;
            reqTotalStep = parameters.Count;
            foreach (RequestParameter p in parameters)
            {
                if (p.Post || p.IsEmpty || p.Value.Type == JTokenType.Null)
                {
                    continue;
                }
                url.Append(separator).Append(Uri.EscapeDataString(p.Name)).Append('=')
                    .Append(Uri.EscapeDataString(ValueText(p)));
                separator = '&';
                reqStep++;
            }
            return url.ToString();
        }

        protected override bool OnWork(object workUserState)
        {
            int reqStep, reqTotalStep;
            string url = BuildRequestUrl(out reqStep, out reqTotalStep);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            List<RequestParameter> posted = parameters.FindAll(p => p.Post && !p.IsEmpty);
            if (posted.Count > 0)
            {
                string boundary = "----" + Guid.NewGuid().ToString("N");
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                using (Stream body = request.GetRequestStream())
                {
                    if (!WriteBody(body, boundary, posted))
                    {
                        request.Abort();
                        return false;
                    }
                }
            }

            string text;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            IncStep();
            return !IsCancelled && CheckResponse(text);
        }

        private bool WriteBody(Stream body, string boundary, List<RequestParameter> posted)
        {
            foreach (RequestParameter p in posted)
            {
                RequestFileParameter file = p as RequestFileParameter;
                StringBuilder head = new StringBuilder();
                head.Append("--").Append(boundary).Append("\r\n");
                if (file != null)
                {
                    head.AppendFormat("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n", p.Name, file.FileName);
                    head.Append("Content-Type: application/octet-stream\r\n\r\n");
                    Write(body, head.ToString());
                    if (!file.CopyTo(this, body))
                    {
                        return false;
                    }
                }
                else
                {
                    head.AppendFormat("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n", p.Name);
                    head.Append(ValueText(p));
                    Write(body, head.ToString());
                }
                Write(body, "\r\n");
            }
            Write(body, "--" + boundary + "--\r\n");
            return true;
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string ValueText(RequestParameter p)
        {
            JValue value = p.Value as JValue;
            return value != null ? Convert.ToString(value.Value, System.Globalization.CultureInfo.InvariantCulture)
                : p.Value.ToString(Formatting.None);
        }

        /// <summary>
        /// Reads the answer as a JSON object into ResultObject; an answer that is not one fails
        /// the task with its parse error.
        /// </summary>
        protected bool CheckResponse(string text)
        {
            try
            {
                resultObject = JObject.Parse(text);
            }
            catch (JsonException e)
            {
                resultObject = null;
                ErrorText = e.Message;
                return false;
            }
            return CheckResponse(resultObject);
        }

        protected virtual bool CheckResponse(JObject response)
        {
            return response != null;
        }
    }
}
