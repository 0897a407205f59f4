// Serves an ASP.NET web root on localhost: usage Host.exe <web root> <port>.
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no arguments the web root is the folder named web under the current directory.
            // It is made absolute because ApplicationHost needs a physical path.
            var root = Path.GetFullPath(args.Length > 0 ? args[0] : "web");
            var port = args.Length > 1 ? args[1] : "8080";
            // Creates an application domain for the root and returns a proxy to a Server living in
            // it. The Server's assembly must be loadable from that domain, such as from the root's
            // bin folder, or this call fails.
            var server = (Server)ApplicationHost.CreateApplicationHost(typeof(Server), "/", root);
            Console.WriteLine("Listening on http://localhost:{0}/", port);
            // Listen loops without end, so Main only ends by an exception or when the process is
            // stopped.
            server.Listen("http://localhost:" + port + "/");
        }
    }

    /// <summary>Runs in the web application's domain: hands each request of the listener to ASP.NET.</summary>
    public class Server : MarshalByRefObject
    {
        public void Listen(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Requests are served one at a time on this thread. The next GetContext waits until
            // the current response has been closed.
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    // Disposing the writer flushes what ASP.NET wrote into the response stream.
                    using (var writer = new StreamWriter(context.Response.OutputStream))
                        HttpRuntime.ProcessRequest(new Request(context, writer));
                }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
                // Sits after the catch so that a failed request still ends its response rather
                // than leaving the client waiting.
                context.Response.Close();
            }
        }

        /// <summary>
        /// Null gives the remote proxy an unlimited lease, so the Server is not disconnected while
        /// Main keeps calling it.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    internal class Request : SimpleWorkerRequest
    {
        /// <summary>
        /// The listener's request and response, which every override below reads from or writes to.
        /// </summary>
        private readonly HttpListenerContext context;

        /// <summary>
        /// The base class gets the page path without its leading slash and the query without its
        /// question mark. For example, /a/b.aspx?x=1 gives a/b.aspx and x=1.
        /// </summary>
        public Request(HttpListenerContext context, TextWriter writer)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), writer)
        {
            this.context = context;
        }

        public override string GetUriPath() { return context.Request.Url.AbsolutePath; }
        public override string GetRawUrl() { return context.Request.Url.PathAndQuery; }
        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        /// <summary>
        /// Maps the index of one of HttpWorkerRequest's known headers to its name. A header the
        /// client did not send gives null.
        /// </summary>
        public override string GetKnownRequestHeader(int index) { return context.Request.Headers[GetKnownRequestHeaderName(index)]; }
        public override string GetUnknownRequestHeader(string name) { return context.Request.Headers[name]; }
        /// <summary>
        /// Only the code is passed to the listener; the description is not used.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { context.Response.StatusCode = statusCode; }
        /// <summary>
        /// Known headers are turned into their names and then handled like unknown ones.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // Content-Length is not copied, so the listener decides how the body's length is sent.
            if (name == "Content-Length") return;
            // Content-Type and Location go through their own response properties. Any other header
            // is set by name, replacing an earlier value of the same name.
            if (name == "Content-Type") context.Response.ContentType = value;
            else if (name == "Location") context.Response.RedirectLocation = value;
            else context.Response.Headers[name] = value;
        }
    }
}
