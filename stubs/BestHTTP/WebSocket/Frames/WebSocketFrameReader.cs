// Stand-in for BestHTTP.WebSocket.Frames.WebSocketFrameReader: one received frame, and Assemble to join fragments into a message.
using System.Collections.Generic;
using System.IO;

namespace BestHTTP.WebSocket.Frames
{
    public enum WebSocketFrameTypes : byte { Continuation = 0, Text = 1, Binary = 2, ConnectionClose = 8, Ping = 9, Pong = 10 }

    public class WebSocketFrameReader
    {
        public bool IsFinal { get; private set; }
        public WebSocketFrameTypes Type { get; private set; }
        public byte[] Data { get; private set; }

        public WebSocketFrameReader(WebSocketFrameTypes type, bool isFinal, byte[] data)
        {
            Type = type;
            IsFinal = isFinal;
            Data = data ?? new byte[0];
        }

        /// <summary>Puts the earlier fragments' data before this frame's: the whole message.</summary>
        public void Assemble(List<WebSocketFrameReader> fragments)
        {
            var all = new MemoryStream();
            if (fragments != null)
                foreach (WebSocketFrameReader f in fragments) all.Write(f.Data, 0, f.Data.Length);
            all.Write(Data, 0, Data.Length);
            if (fragments != null && fragments.Count > 0) Type = fragments[0].Type;
            Data = all.ToArray();
            IsFinal = true;
        }
    }
}
