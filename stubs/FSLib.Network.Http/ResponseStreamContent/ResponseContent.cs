// Stand-in for the FSLib.Network.Http library's response reading.
using System.IO;
using System.Net;

namespace FSLib.Network.Http.ResponseStreamContent
{
    internal static class ResponseContent
    {
        internal static string ReadText(WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
