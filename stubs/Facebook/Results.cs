// Stand-in for the Facebook Unity SDK's result types and AccessToken (Facebook.Unity): plain holders filled by the FB stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
        Texture2D Texture { get; }
    }

    public class ResultBase : IResult
    {
        public string Error { get; internal set; }
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        public string RawResult { get; private set; }
        public bool Cancelled { get; internal set; }

        internal void Finish()
        {
            if (Cancelled) ResultDictionary["cancelled"] = true;
            if (Error != null) ResultDictionary["error"] = Error;
            RawResult = JsonSerializer.Serialize(ResultDictionary);
            Debug.Log("FB result: " + RawResult);
        }

        public override string ToString() { return RawResult; }
    }

    public class LoginResult : ResultBase, ILoginResult
    {
        public AccessToken AccessToken { get; internal set; }
    }

    public class GraphResult : ResultBase, IGraphResult
    {
        public IList<object> ResultList { get; } = new List<object>();
        public Texture2D Texture { get; internal set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions.ToList();
            LastRefresh = lastRefresh;
        }

        public override string ToString() { return "AccessToken(" + UserId + ")"; }
    }
}
