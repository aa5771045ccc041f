// Stand-in for BestHTTP.HTTPResponse: the status, the headers (lower-case names) and the body of a finished request.
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        public Dictionary<string, List<string>> Headers { get; private set; }
        public byte[] Data { get; private set; }

        string dataAsText;
        public string DataAsText
        {
            get
            {
                if (Data == null) return string.Empty;
                return dataAsText ?? (dataAsText = Encoding.UTF8.GetString(Data));
            }
        }

        internal HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers, byte[] data)
        {
            StatusCode = statusCode;
            Message = message ?? string.Empty;
            Headers = headers;
            Data = data;
        }
    }
}
