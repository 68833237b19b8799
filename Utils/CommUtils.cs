using System;
using System.Text;

namespace Utils
{
    public static class CommUtils
    {
        /// <summary>
        /// The Base64 of the text in the named encoding, e.g. "UTF-8".
        /// </summary>
        public static string EncodeBase64(string encodingName, string text)
        {
            return Convert.ToBase64String(Encoding.GetEncoding(encodingName).GetBytes(text));
        }
    }
}
