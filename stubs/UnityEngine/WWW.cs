// Stand-in for UnityEngine.WWW, of which the code calls only EscapeURL (form encoding, space as '+').
using System.Net;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
