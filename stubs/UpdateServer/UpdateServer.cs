// Stand-in for the vendor's update service, which Support/CheckUpdate posts to and which cannot be
// reached from here. It listens on 127.0.0.1 at the port it is given and answers each request
// with the latest version it was started with, for the product id it was started with; for any
// other product it answers an empty JSON object.
// Usage: UpdateServer <port> <productId> <latestVersion>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Syteto.SQLTester.Stubs
{
    public class UpdateServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string productId;
        readonly string latestVersion;

        public UpdateServer(int port, string productId, string latestVersion)
        {
            this.productId = productId;
            this.latestVersion = latestVersion;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (new UpdateServer(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("Update service stand-in on http://127.0.0.1:{0}/ (product {1}, latest version {2})", args[0], args[1], args[2]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            string product = null;
            foreach (var pair in body.Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0] == "productID")
                    product = Uri.UnescapeDataString(parts[1]);
            }
            string json = product == productId
                ? "{\"LatestVersion\":{\"Version\":\"" + latestVersion + "\"}}"
                : "{}";
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
