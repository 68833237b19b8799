// Stand-in for the Aliyun OSS SDK's client: only the members that AliYunOSS calls. It sends each
// object as a plain HTTP PUT to <endpoint>/<bucket>/<key>; the stand-in server answers it here.
using System;
using System.IO;
using System.Net;
using System.Xml;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string endpoint;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = endpoint;
        }

        /// <summary>
        /// Stores the stream under key in the bucket; an error answer becomes an OssException.
        /// </summary>
        public void PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            if (string.IsNullOrEmpty(bucketName))
            {
                throw new ArgumentException("The bucket name is empty.", "bucketName");
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(endpoint.TrimEnd('/') + "/" + bucketName + "/" + key);
            request.Method = "PUT";
            request.Headers[HttpRequestHeader.CacheControl] = metadata.CacheControl;
            request.ContentLength = metadata.ContentLength;
            using (Stream body = request.GetRequestStream())
            {
                content.CopyTo(body);
            }
            try
            {
                request.GetResponse().Close();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                XmlDocument error = new XmlDocument();
                using (Stream answer = ex.Response.GetResponseStream())
                {
                    error.Load(answer);
                }
                throw new OssException(Text(error, "Code"), Text(error, "Message"), Text(error, "RequestId"), Text(error, "HostId"));
            }
        }

        private static string Text(XmlDocument error, string name)
        {
            XmlNode node = error.SelectSingleNode("/Error/" + name);
            return node == null ? "" : node.InnerText;
        }
    }
}
