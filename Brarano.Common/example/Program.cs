/*
 * Runs ASP.NET inside this process to request the example page once plainly and once per export,
 * and prints each request's headers and body. CreateApplicationHost starts a separate application
 * domain rooted at the parent of the program's folder and returns a proxy to a Program there,
 * which is why Program derives from MarshalByRefObject; Get runs in that domain.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Example
{
    /// <summary>
    /// The example's web host: ASP.NET in this process, as a web server would run it, requesting
    /// the example page and each of its exports and printing each response.
    /// </summary>
    public class Program : MarshalByRefObject
    {
        private static void Main()
        {
            string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Program host = (Program)ApplicationHost.CreateApplicationHost(typeof(Program), "/", site);
            foreach (string query in new[] { "", "export=doc", "export=xls", "export=htm", "export=csv" })
            {
                Console.WriteLine(host.Get("Default.aspx", query));
            }
        }

        public string Get(string page, string query)
        {
            using (StringWriter output = new StringWriter())
            {
                WorkerRequest request = new WorkerRequest(page, query, output);
                HttpRuntime.ProcessRequest(request);
                // ProcessRequest can return before the page finishes, so the wait on Done, which
                // EndOfRequest sets, comes before output is read.
                request.Done.WaitOne();
                return "==== /" + page + "?" + query + "\n" + request.Headers + "\n" + output;
            }
        }

        private class WorkerRequest : SimpleWorkerRequest
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public string Headers = "";

            public WorkerRequest(string page, string query, TextWriter output) : base(page, query, output)
            {
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // SimpleWorkerRequest writes only the body to output, so the headers are gathered
                // here for Get to print.
                Headers += GetKnownResponseHeaderName(index) + ": " + value + "\n";
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                Headers += name + ": " + value + "\n";
            }

            public override void EndOfRequest()
            {
                Done.Set();
            }
        }
    }
}
