// Stand-in for the product's servers, on 127.0.0.1: `StandInServer <port> <root folder>`.
// - OSS: PUT /<bucket>/<key> stores the body as <root>/<bucket>/<key> when <root>/<bucket> exists,
//   else answers an OSS-style NoSuchBucket error.
// - Client-info interface: GET /<interface>/?uid=..&data=..&token=.. appends uid and the Base64
//   data and token, decoded, to <root>/<interface>.log.
// - Update server: GET of any other path sends that file under the root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace StandInServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string root = Path.GetFullPath(args[1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0] + ", root " + root);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, root);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string root)
        {
            string[] rawUrl = context.Request.RawUrl.Split(new[] { '?' }, 2);
            string path = Uri.UnescapeDataString(rawUrl[0]).Trim('/');
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl);
            if (context.Request.HttpMethod == "PUT")
            {
                string bucket = path.Split('/')[0];
                if (!Directory.Exists(Path.Combine(root, bucket)))
                {
                    context.Response.StatusCode = 404;
                    Send(context.Response, Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>NoSuchBucket</Code><Message>The specified bucket does not exist.</Message><RequestId>"
                        + Guid.NewGuid().ToString("N").ToUpper() + "</RequestId><HostId>" + bucket + "." + context.Request.UserHostName + "</HostId><BucketName>" + bucket + "</BucketName></Error>"));
                    return;
                }
                // The body is stored with no check of an Authorization header, which OSS requires
                // for a write to a bucket that is not public-read-write.
                string file = Path.Combine(root, path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (FileStream stored = File.Create(file))
                {
                    context.Request.InputStream.CopyTo(stored);
                }
                return;
            }
            Dictionary<string, string> query = Query(rawUrl.Length > 1 ? rawUrl[1] : "");
            if (query.ContainsKey("uid"))
            {
                File.AppendAllText(Path.Combine(root, path + ".log"), "uid=" + query["uid"] + " data=" + Decode(query, "data") + " token=" + Decode(query, "token") + Environment.NewLine);
                return;
            }
            string served = Path.Combine(root, path);
            if (!File.Exists(served))
            {
                context.Response.StatusCode = 404;
                return;
            }
            Send(context.Response, File.ReadAllBytes(served));
        }

        /// <summary>
        /// The values URL-decoded, as a web server reads a query ('+' is a space).
        /// </summary>
        private static Dictionary<string, string> Query(string raw)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            foreach (string pair in raw.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                query[parts[0]] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return query;
        }

        private static string Decode(Dictionary<string, string> query, string name)
        {
            return query.ContainsKey(name) ? Encoding.UTF8.GetString(Convert.FromBase64String(query[name])) : "";
        }

        private static void Send(HttpListenerResponse response, byte[] body)
        {
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
