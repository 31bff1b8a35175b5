using Newtonsoft.Json.Linq;

namespace ZALRELIN.Net
{
    /// <summary>
    /// One parameter of a web request. It is a JSON property, so a request can also carry it in a
    /// JSON body; a Post parameter (its name empty) is the whole body of the request.
    /// </summary>
    public class RequestParameter : JProperty
    {
        public RequestParameter(string name, object value)
            : this(name, value, false)
        {
        }

        public RequestParameter(string name, object value, bool post)
            : base(name, value)
        {
            Post = post;
        }

        public bool Post { get; private set; }
    }
}
