// Stand-in for BestHTTP.WebSocket.WebSocket: a real websocket on ClientWebSocket; its events run on the main thread
// (UnityEngine.Engine.Post). Whole messages come through OnMessage/OnBinary, so OnIncompleteFrame is never raised.
// The address follows the setting LUDO_SERVER (ServerSetting).
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using BestHTTP.WebSocket.Frames;
using UnityEngine;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
    public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);

    public class WebSocket
    {
        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;
        public OnWebSocketErrorDescriptionDelegate OnErrorDesc;
        public OnWebSocketIncompleteFrameDelegate OnIncompleteFrame;

        ClientWebSocket socket;
        CancellationTokenSource cancel;
        Channel<string> outgoing;
        volatile bool closing;
        int ended;

        public Uri Uri { get; private set; }
        public bool IsOpen { get; private set; }
        /// <summary>Kept for the code; ClientWebSocket's keep-alive (every PingFrequency ms) does the pinging.</summary>
        public bool StartPingThread { get; set; }
        public int PingFrequency { get; set; } = 1000;

        public WebSocket(Uri uri)
        {
            Uri = uri;
        }

        public void Open()
        {
            if (socket != null) return;
            socket = new ClientWebSocket();
            socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(Math.Max(PingFrequency, 100));
            cancel = new CancellationTokenSource();
            outgoing = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
            Uri target = ServerSetting.Redirect(Uri, true);
            NetworkClock.Begin();
            Task.Run(() => Run(target));
        }

        public void Send(string message)
        {
            if (!IsOpen || closing) return;
            outgoing.Writer.TryWrite(message);
        }

        public void Close()
        {
            if (socket == null || closing) return;
            closing = true;
            IsOpen = false;
            outgoing.Writer.TryComplete();
            if (socket.State != WebSocketState.Open)
            {
                cancel.Cancel();
                return;
            }
            ClientWebSocket s = socket;
            Task.Run(async () =>
            {
                try
                {
                    using (var limit = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                        await s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", limit.Token);
                    cancel.CancelAfter(TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {
                    cancel.Cancel();
                }
            });
        }

        async Task Run(Uri target)
        {
            try
            {
                await socket.ConnectAsync(target, cancel.Token);
            }
            catch (Exception e)
            {
                if (closing) Closed(1000, "Closed by the client");
                else Failed(e);
                return;
            }
            Engine.Post(() =>
            {
                if (closing) return;
                IsOpen = true;
                OnOpen?.Invoke(this);
            });
            NetworkClock.Arrived();
            _ = Task.Run(SendLoop);
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        Closed((UInt16)(socket.CloseStatus ?? (WebSocketCloseStatus)1005), socket.CloseStatusDescription ?? "");
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(data);
                        Engine.Post(() => OnMessage?.Invoke(this, text));
                        NetworkClock.Arrived();
                    }
                    else
                    {
                        Engine.Post(() => OnBinary?.Invoke(this, data));
                        NetworkClock.Arrived();
                    }
                }
            }
            catch (Exception e)
            {
                if (closing) Closed(1000, "Closed by the client");
                else Failed(e);
            }
            outgoing.Writer.TryComplete();
        }

        async Task SendLoop()
        {
            try
            {
                while (await outgoing.Reader.WaitToReadAsync(cancel.Token))
                    while (outgoing.Reader.TryRead(out string text))
                        await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, cancel.Token);
            }
            catch (Exception e)
            {
                if (!closing) Failed(e);
            }
        }

        void Closed(UInt16 code, string reason)
        {
            if (Interlocked.Exchange(ref ended, 1) != 0) return;
            Engine.Post(() =>
            {
                IsOpen = false;
                OnClosed?.Invoke(this, code, reason);
            });
            NetworkClock.End();
        }

        void Failed(Exception error)
        {
            if (Interlocked.Exchange(ref ended, 1) != 0) return;
            cancel.Cancel();
            try { socket.Abort(); } catch (Exception) { }
            Engine.Post(() =>
            {
                IsOpen = false;
                OnError?.Invoke(this, error);
                OnErrorDesc?.Invoke(this, error.Message);
            });
            NetworkClock.End();
        }
    }
}
