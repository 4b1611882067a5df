/*
 * Runs HTTP GET and form-encoded POST requests on background tasks and reports each outcome
 * through callbacks instead of return values. Both public methods call Initialize first, which
 * applies process-wide ServicePointManager settings once. Each method then builds an
 * HttpWebRequest inside a task, with keep-alive off, HTTP/1.0 and an optional JSESSIONID cookie.
 * Each stage (creating the request, writing the body, reading the response) has its own catch that
 * returns early, so at most one of the two handlers is invoked per call, and either handler may be
 * null.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;



namespace Syteto.SQLTester.Support.Comm
{
    internal class HTTP
    {
        /// <summary>
        /// Set by the first Initialize call so the global settings are applied only once per
        /// process.
        /// </summary>
        private static  bool isInitialized = false;


        /// <summary>
        /// Receives the wrapped response when every stage of the request succeeded.
        /// </summary>
        public delegate void ReceivedResponseHandler(HTTPResponse response);

        /// <summary>
        /// Receives an HTTPFailure holding the caught exception and a message naming the stage that
        /// failed.
        /// </summary>
        public delegate void RequestErrorHandler(HTTPFailure failure);

        /// <summary>
        /// Returns immediately because the request runs in a task started by Task.Factory.StartNew,
        /// so the handlers run later inside that task. A null or empty sessionId sends no cookie.
        /// </summary>
        public static void GET(string uri, string sessionId, ReceivedResponseHandler successHandler, RequestErrorHandler failureHandler)
        {
            Initialize();

            Task.Factory.StartNew(() =>
            {
                HttpWebRequest req;
                try
                {
                    req = (HttpWebRequest)WebRequest.Create(uri);
                    req.KeepAlive = false;
                    req.ProtocolVersion = HttpVersion.Version10;
                    req.Method = "GET";
                    req.ContentType = "application/x-www-form-urlencoded";
                    // A GET carries no body, so the length is fixed at zero.
                    req.ContentLength = 0;

                    if (!String.IsNullOrEmpty(sessionId))
                    {
                        // For a sessionId of "abc" the header becomes "JSESSIONID=abc", replacing
                        // any Cookie header already present.
                        req.Headers["Cookie"] = String.Format("{0}={1}", "JSESSIONID", sessionId);
                    }
                }
                catch (Exception ex)
                {
                    failureHandler?.Invoke(new HTTPFailure(ex, "HTTP.GET failed to create WebRequest"));
                    return;
                }

                HTTPResponse output = null;
                try
                {
                    // HttpWebRequest throws a WebException for error status codes such as 404, so
                    // those reach the failure handler rather than the success handler.
                    HttpWebResponse resp = (HttpWebResponse)(req.GetResponse());
                    output = new HTTPResponse(resp);
                }
                catch (Exception ex)
                {
                    failureHandler?.Invoke(new HTTPFailure(ex, "Http.Get failed to get the response"));
                    return;
                }

                // Reached only when creating the request and reading the response both succeeded.
                successHandler?.Invoke(output);
            });
        }

        public static void POST(string url, string post, string sessionId, ReceivedResponseHandler responseHandler, RequestErrorHandler failureHandler)
        {
            // A null or empty body turns the call into a GET with the same handlers, so an empty
            // POST is never sent.
            if (string.IsNullOrEmpty(post))
            {
                GET(url, sessionId, responseHandler, failureHandler);
                return;
            }

            Initialize();

            Task.Factory.StartNew(() =>
            {
                HttpWebRequest req;
                try
                {
                    req = (HttpWebRequest)WebRequest.Create(url);
                    req.KeepAlive = false;
                    req.ProtocolVersion = HttpVersion.Version10;
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    // The length is counted in UTF-8 bytes, not characters: "a=é" is 3 characters
                    // but 4 bytes. It matches what the StreamWriter below writes, because that
                    // writer's default encoding is UTF-8 without a byte order mark.
                    req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(post);

                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        req.Headers["Cookie"] = String.Format("{0}={1}", "JSESSIONID", sessionId);
                    }
                }
                catch (Exception ex)
                {
                    failureHandler?.Invoke(new HTTPFailure(ex, "Http.Get failed to create WebRequest"));
                    return;
                }

                try
                {
                    // The body is fully written and the stream closed before GetResponse is
                    // called. The using blocks also close both streams if Write throws.
                    using (Stream s = req.GetRequestStream())
                    {
                        using (StreamWriter sw = new StreamWriter(s))
                        {
                            sw.Write(post);
                            sw.Close();
                        }
                        s.Close();
                    }
                }
                catch (Exception ex)
                {
                    failureHandler?.Invoke(new HTTPFailure(ex, "Http.Get failed to write POST content"));
                    return;
                }

                HTTPResponse output = null;
                try
                {
                    HttpWebResponse resp = (HttpWebResponse)(req.GetResponse());
                    output = new HTTPResponse(resp);
                }
                catch (Exception ex)
                {
                    failureHandler?.Invoke(new HTTPFailure(ex, "Http.Get failed to get the response"));
                    return;
                }

                responseHandler?.Invoke(output);
            });
        }


        /// <summary>
        /// These settings apply to every later request in the process, not only to this class's
        /// requests. It runs before each task starts, so the settings are in place before any
        /// request is created.
        /// </summary>
        private static void Initialize()
        {
            if (isInitialized) return;

            isInitialized = true;

            ServicePointManager.Expect100Continue = true;
            // Allows TLS 1.0, 1.1 and 1.2 for HTTPS connections.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            // Added with += so it joins any callback already registered. This one accepts a server
            // certificate only when validation reported no policy errors.
            ServicePointManager.ServerCertificateValidationCallback += 
                delegate (Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
        }
    }
}
