// Stand-in for the FSLib.Network.Http library: only the members that HardwareInfo calls. A context
// made by Create sends its request for real when Send is called, and reads the answer.
using System.Net;
using FSLib.Network.Http.ResponseStreamContent;

namespace FSLib.Network.Http
{
    public enum HttpMethod
    {
        GET
    }

    public class HttpClient
    {
        public HttpContext<T> Create<T>(HttpMethod method, string uri, object data)
        {
            return new HttpContext<T>(method, uri);
        }
    }

    public class HttpContext<T>
    {
        private readonly HttpMethod method;
        private readonly string uri;

        internal HttpContext(HttpMethod method, string uri)
        {
            this.method = method;
            this.uri = uri;
        }

        /// <summary>
        /// Sends the request and reads the answer; false when there was no answer or an error one.
        /// </summary>
        public bool Send()
        {
            WebRequest request = WebRequest.Create(uri);
            request.Method = method.ToString();
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    ResponseContent.ReadText(response);
                }
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
