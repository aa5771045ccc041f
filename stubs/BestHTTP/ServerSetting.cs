// Stand-in only (not a BestHTTP type): the setting LUDO_SERVER (e.g. http://127.0.0.1:5080) sends every request and websocket
// to that scheme, host and port with the code's path and query kept. Read each time a request is sent; unset leaves the URL as it is.
using System;

namespace BestHTTP
{
    public static class ServerSetting
    {
        public const string Variable = "LUDO_SERVER";

        /// <summary>The address a request (websocket: false) or websocket (true) for this URL goes to.</summary>
        public static Uri Redirect(Uri uri, bool websocket)
        {
            string setting = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrWhiteSpace(setting) || uri == null || !uri.IsAbsoluteUri) return uri;
            string scheme = uri.Scheme.ToLowerInvariant();
            if (scheme != "http" && scheme != "https" && scheme != "ws" && scheme != "wss") return uri;
            Uri server = new Uri(setting.Trim());
            bool secure = server.Scheme == "https" || server.Scheme == "wss";
            var builder = new UriBuilder(uri)
            {
                Scheme = websocket ? (secure ? "wss" : "ws") : (secure ? "https" : "http"),
                Host = server.Host,
                Port = server.Port
            };
            return builder.Uri;
        }
    }
}
