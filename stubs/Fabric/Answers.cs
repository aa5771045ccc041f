// Stand-in for Fabric Answers (Fabric.Answers.Answers): logs each custom event and its attributes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            string attrs = customAttributes == null ? "" : string.Join(", ", customAttributes.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Answers.LogCustom " + eventName + " {" + attrs + "}");
        }
    }
}
