// Stand-in: the HTTP host that the photo and media service stand-ins share. It listens on
// 127.0.0.1 at a free port and hands each request, one at a time, to the service.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace LiveNet.Stubs
{
    /// <summary>
    /// Serves one stand-in service on this machine until disposed.
    /// </summary>
    public abstract class StubServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly Uri m_Address;

        protected StubServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            m_Address = new Uri("http://127.0.0.1:" + port + "/");
            m_Listener.Prefixes.Add(m_Address.ToString());
            m_Listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The address the service listens on.
        /// </summary>
        public Uri Address
        {
            get { return m_Address; }
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        /// <summary>
        /// Answers one request; the response is closed afterwards.
        /// </summary>
        protected abstract void Handle(HttpListenerRequest request, HttpListenerResponse response);

        /// <summary>
        /// The unescaped segments of the request's path, read from the raw url, since Mono's
        /// Request.Url is built from unescaped text and cuts a name at an escaped '#' or '?'.
        /// </summary>
        protected static string[] Segments(HttpListenerRequest request)
        {
            string[] segments = request.RawUrl.Split('?')[0].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i] = Uri.UnescapeDataString(segments[i]);
            }
            return segments;
        }

        protected static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.StatusDescription = HttpWorkerRequest.GetStatusDescription(status);
            if (body != null)
            {
                response.ContentType = contentType;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        protected static void ReplyXml(HttpListenerResponse response, int status, XElement body)
        {
            Reply(response, status, "text/xml; charset=utf-8", new UTF8Encoding(false).GetBytes(body.ToString()));
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }

                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Reply(context.Response, 500, null, null);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }
    }
}
