using System;
using System.Collections.Generic;
using TeldaLio;
using UnityEngine;

/// <summary>
/// The profiles the game server's bots play under: the server names a bot by a profile id, and this gives the
/// name, picture and mmid of that profile. The profiles come from CoMa ("bot_profiles", each "name|picture|mmid"),
/// else from the list below. Made once by the project context.
/// </summary>
public class BotProfileHandler
{
    private static BotProfileHandler _Instance = null;

    public static string BOT_PROFILES_KEY = "bot_profiles";
    public static char BOT_PROFILE_SEPARATOR = '|';
    public static string BOT_PICTURES_FOLDER = "BotProfiles/";
    public static string[] DEFAULT_BOT_PROFILES =
    {
        "Aarav|bot_pic_1|bot-0001",
        "Diya|bot_pic_2|bot-0002",
        "Kabir|bot_pic_3|bot-0003",
        "Meera|bot_pic_4|bot-0004",
        "Rohan|bot_pic_5|bot-0005",
        "Sana|bot_pic_6|bot-0006",
        "Vikram|bot_pic_7|bot-0007",
        "Anaya|bot_pic_8|bot-0008"
    };

    private List<BotProfile> Profiles = null;

    public BotProfileHandler()
    {
        _Instance = this;
    }

    public static BotProfileHandler GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new BotProfileHandler();
        }
        return _Instance;
    }

    private List<BotProfile> GetProfiles()
    {
        if (Profiles != null)
        {
            return Profiles;
        }
        List<string> entries = null;
        if (MMWrapperBS.IsComaReady)
        {
            entries = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<List<string>>(BOT_PROFILES_KEY, string.Empty, null);
        }
        if (entries == null || entries.Count == 0)
        {
            entries = new List<string>(DEFAULT_BOT_PROFILES);
        }
        List<BotProfile> profiles = new List<BotProfile>();
        foreach (string entry in entries)
        {
            string[] parts = entry.Split(BOT_PROFILE_SEPARATOR);
            if (parts.Length < 3)
            {
                MiviVo.Warning("BotProfileHandler: bad bot profile ", entry);
                continue;
            }
            profiles.Add(new BotProfile { name = parts[0].Trim(), pic = parts[1].Trim(), mmID = parts[2].Trim() });
        }
        if (MMWrapperBS.IsComaReady)
        {
            Profiles = profiles;
        }
        return profiles;
    }

    public BotProfile GetBotForProfileId(int profileId)
    {
        List<BotProfile> profiles = GetProfiles();
        if (profiles.Count == 0)
        {
            return new BotProfile { name = "Player " + profileId, pic = string.Empty, mmID = string.Empty };
        }
        return profiles[Math.Abs(profileId % profiles.Count)];
    }

    public string GetNameForBotProfile(BotProfile profile)
    {
        return profile.name;
    }

    public string GetPicNameForBotProfile(BotProfile profile)
    {
        return profile.pic;
    }

    public string GetMMIDForBotProfile(BotProfile profile)
    {
        return profile.mmID;
    }

    // A bot's picture: fetched when it is a url, else the picture of that name from Resources.
    public void GetPicForBotProfile(string picture, Action<Texture2D> onPicture)
    {
        if (Utilities.CheckValidUrl(picture) && FacebookLoginHandler.GetInstance() != null)
        {
            FacebookLoginHandler.GetInstance().FetchImageForGivenUrl(picture, onPicture);
            return;
        }
        onPicture(Resources.Load<Texture2D>(BOT_PICTURES_FOLDER + picture));
    }
}
