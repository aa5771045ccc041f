/*
 * Holds the text, the link and the share type for one share request. It is marked Serializable so
 * Unity can serialize it.
 */
using System;
using UnityEngine;

[Serializable]
public struct EachShareIntentInfo
{
    public string share_text;
    public string share_url;
    public ShareTypes share_type;

    public EachShareIntentInfo(string text,string url, ShareTypes type)
    {
        share_text = text;
        share_url = url;
        share_type = type;
    }
}
