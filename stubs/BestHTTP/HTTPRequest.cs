// Stand-in for BestHTTP.HTTPRequest: a real HTTP request made with HttpClient on a background task; the callback runs on the
// main thread (UnityEngine.Engine.Post, so in the frame loop). The address follows the setting LUDO_SERVER (ServerSetting).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("ConnectTimeout");
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectCallback = Connect, UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        int ended;
        bool sent;
        volatile bool aborted;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public HTTPRequest Send()
        {
            if (sent) return this;
            sent = true;
            State = HTTPRequestStates.Queued;
            NetworkClock.Begin();
            HttpRequestMessage message = Build(ServerSetting.Redirect(Uri, false));
            Task.Run(() => Run(message));
            return this;
        }

        /// <summary>Stops a request still in progress; its callback then runs with no response.</summary>
        public void Abort()
        {
            if (!sent || Volatile.Read(ref ended) != 0) return;
            aborted = true;
            cancel.Cancel();
            End(HTTPRequestStates.Aborted, null, null);
        }

        HttpRequestMessage Build(Uri target)
        {
            var message = new HttpRequestMessage(ToHttpMethod(MethodType), target);
            message.Options.Set(ConnectTimeoutKey, ConnectTimeout);
            if (RawData != null) message.Content = new ByteArrayContent(RawData);
            foreach (KeyValuePair<string, string> h in headers)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                if (message.Content == null) continue;
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                else
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        async Task Run(HttpRequestMessage message)
        {
            try
            {
                State = HTTPRequestStates.Processing;
                cancel.CancelAfter(Timeout);
                using (message)
                using (HttpResponseMessage answer = await client.SendAsync(message, cancel.Token))
                {
                    byte[] data = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
                    var found = new Dictionary<string, List<string>>();
                    foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers) AddHeaders(found, h);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Content.Headers) AddHeaders(found, h);
                    End(HTTPRequestStates.Finished, new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, found, data), null);
                }
            }
            catch (Exception e)
            {
                if (aborted) End(HTTPRequestStates.Aborted, null, null);
                else if (ConnectTimedOut(e)) End(HTTPRequestStates.ConnectionTimedOut, null, null);
                else if (cancel.IsCancellationRequested) End(HTTPRequestStates.TimedOut, null, null);
                else End(HTTPRequestStates.Error, null, e);
            }
        }

        static bool ConnectTimedOut(Exception e)
        {
            for (; e != null; e = e.InnerException) if (e is TimeoutException) return true;
            return false;
        }

        static void AddHeaders(Dictionary<string, List<string>> found, KeyValuePair<string, IEnumerable<string>> header)
        {
            string name = header.Key.ToLowerInvariant();
            if (!found.TryGetValue(name, out List<string> values)) found[name] = values = new List<string>();
            values.AddRange(header.Value);
        }

        void End(HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            if (Interlocked.Exchange(ref ended, 1) != 0) return;
            Engine.Post(() =>
            {
                State = state;
                Response = response;
                Exception = exception;
                Callback?.Invoke(this, response);
            });
            NetworkClock.End();
        }

        // Opens the connection within the request's ConnectTimeout.
        static async ValueTask<System.IO.Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            TimeSpan limit = context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out TimeSpan t) ? t : TimeSpan.FromSeconds(20);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var timer = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                timer.CancelAfter(limit);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, timer.Token);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new TimeoutException("Connection to " + context.DnsEndPoint + " timed out");
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }

        static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                default: return HttpMethod.Get;
            }
        }
    }
}
