using System.Collections.Generic;

namespace TeldaLio
{
    /// <summary>
    /// An analytics SDK that the proxy hands events and user properties on to.
    /// </summary>
    public interface IAnalyticsOutput
    {
        void Initialize();
        void LogEvent(string eventName, Dictionary<string, object> eventParameters);
        void SetUserProperty(string property, string value);
        void SetUserProperty(string property, int value);
        void SetUserProperty(string property, bool value);
        void SetUserProperty(string property, string[] value);
        void AppendToUserProperty(string property, string value);
        void SetUserPropertyOnce(string property, string value);
        void SetUserPropertyOnce(string property, int value);
        void AddUserProperty(string property, int value);
    }
}
