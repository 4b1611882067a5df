using System.IO;
using System.Net;

namespace Syteto.SQLTester.Support.Comm
{
    /// <summary>
    /// The body of a received HTTP response, read in full.
    /// </summary>
    public class HTTPResponse
    {
        public string ResponseText { get; private set; }

        public HTTPResponse(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                ResponseText = reader.ReadToEnd();
            }
        }
    }
}
