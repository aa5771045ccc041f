/*
 * Reports app events and error conditions as Fabric Answers custom events, each under a fixed
 * event name. The error helpers attach a dictionary holding className, functionName and one detail
 * key. The null-value, navigation, back-press and custom-message helpers also send the same event
 * to the LPAnalytics singleton. The class holds no state, so the helpers can be called in any
 * order.
 */
using Fabric;
using Fabric.Answers;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;

public static class LudoLogger  {

    public static void LogMMIDSeceretReceived(string from)
    {
        if (string.IsNullOrEmpty(from))
        {
            // A null or empty source becomes "!" so the event name still ends in a marker; for
            // example, null yields "MMID and Secret Received - !".
            from = "!";
        }
        Answers.LogCustom("MMID and Secret Received - "+ from);
    }

    public static void LogComaSynchDone()
    {
        Answers.LogCustom("CoMa Synch done");

    }

    public static void LogFBLogin(Dictionary<string, object> attribs)
        {
            // The attributes pass through unchanged, so the caller chooses the keys and values.
            Answers.LogCustom("FB Login", attribs);

        }


    public static void LogAgoraChannelLeft()
    {
        Answers.LogCustom("Agora Left Channel");
    }

    public static void LogAgoraChannelJoined()
    {
        Answers.LogCustom("Agora Joined Channel");
    }

    public static void LogAgoraMute()
    {
        Answers.LogCustom("Agora Muted");
    }

    public static void LogAgoraUnMute()
    {
        Answers.LogCustom("Agora UnMuted");
    }

    public static void LogAgoraConnectionLost()
    {
        Answers.LogCustom("Agora Connection Lost");
    }

    //class.function(variable)
    public static void LogNullException(string className, string functionName, string variableName)
    {


        // The attribute keys repeat the parameter names, so every error event from these helpers
        // can be filtered by className and functionName.
        Answers.LogCustom("Null Value",
            new Dictionary<string, object>
            {
                { "className", className },
                { "functionName", functionName },
                { "variableName", variableName }
            });

        // Also sent as an LPAnalytics exception whose location joins class and method with "::";
        // for example, className "Board" and functionName "Move" give "Board::Move".
        LPAnalytics.getInstance().LogException( "NullException", variableName , className + "::" + functionName);


    }

    //class.function()
    public static void ImplementationMissingException(string className, string functionName)
    {

        // Unlike LogNullException, this goes only to Answers and not to LPAnalytics.
        Answers.LogCustom("Implementation Miss",
            new Dictionary<string, object>
            {
                { "className", className },
                { "functionName", functionName }
            });
    }

    public static void DuplicateKeyException(string className, string functionName, string dictionaryName)
    {

        Answers.LogCustom("Duplicate Key",
            new Dictionary<string, object>
            {
                { "className", className },
                { "functionName", functionName },
                { "dictionaryName", dictionaryName }
            });

     
    }



    //Case 2 :key not founds


    public static void KeyNotException(string className, string functionName, string dictionaryName, string keyName)
    {

        // keyName records which lookup failed, in addition to the dictionaryName that
        // DuplicateKeyException also sends.
        Answers.LogCustom("Key Not Found",
            new Dictionary<string, object>
            {
                { "className", className },
                { "functionName", functionName },
                { "dictionaryName", dictionaryName },
                { "keyName", keyName }
            });

    }


    public static void FileDoesNotExist(string className, string functionName, string fileName)
    {

        Answers.LogCustom("File DoesNot Exist",
            new Dictionary<string, object>
            {
                { "className", className },
                { "functionName", functionName },
                { "fileName", fileName }
            });

    }


    public static void LogVersion(string kit, string version)
    {

        Answers.LogCustom("Log Version",
            new Dictionary<string, object>
            {
                { "kit", kit },
                { "version", version }
            });

    }

    public static void LogNavigation(string url)
    {
        // Uses the fully qualified Answers type; the event name "navigate_to" matches the one sent
        // to LPAnalytics below.
        Fabric.Answers.Answers.LogCustom("navigate_to", new Dictionary<string, object>{
            {"url", url}});

        LPAnalytics.getInstance().LogEvent( "navigate_to", url);
    }

    public static void LogBackPressed()
    {
        // No attributes are attached, so the event carries only its name.
        Fabric.Answers.Answers.LogCustom("back_pressed", null);

        LPAnalytics.getInstance().LogEvent( "back_pressed");
    }

    public static void LogCustomMessages(String messages)
    {
        // The message text itself becomes the event name in both back ends, so each distinct
        // string shows up as a separate event.
        Fabric.Answers.Answers.LogCustom(messages, null);
        LPAnalytics.getInstance().LogEvent( messages);
    }    
}
