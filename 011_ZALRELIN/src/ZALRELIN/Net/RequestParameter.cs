using Newtonsoft.Json.Linq;

namespace ZALRELIN.Net
{
    /// <summary>
    /// One name and value of an HTTP request, kept as a JSON property so the request can be
    /// signed over its JSON form. A parameter goes into the URL's query unless Post is set, then
    /// into the request's form body.
    /// </summary>
    public class RequestParameter : JProperty
    {
        public RequestParameter(string name, object value)
            : base(name, value)
        {
        }

        public bool Post { get; set; }

        /// <summary>
        /// True when there is nothing to send; a value parameter always has its value (which may
        /// be null).
        /// </summary>
        public virtual bool IsEmpty
        {
            get { return false; }
        }
    }
}
