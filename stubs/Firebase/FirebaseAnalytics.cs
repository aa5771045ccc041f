// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics, Parameter): logs each event and user property it is given.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        public override string ToString() { return Name + "=" + Value; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { Debug.Log("Firebase.LogEvent " + name); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, double parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase.LogEvent " + name + " {" + string.Join(", ", parameters.Select(p => p.ToString())) + "}");
        }

        public static void SetUserProperty(string name, string property) { Debug.Log("Firebase.SetUserProperty " + name + "=" + property); }
        public static void SetUserId(string userId) { Debug.Log("Firebase.SetUserId " + userId); }
    }
}
