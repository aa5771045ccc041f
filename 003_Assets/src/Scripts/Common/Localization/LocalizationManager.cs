/*
 * Static wrapper over the Localization singleton: Translate fetches the string for an id and fills
 * its {0}, {1} placeholders from args using string.Format.
 */
using UnityEngine;

public static class LocalizationManager
{
    public const string DEFAULT_CLASSNAME = "COMMON";
    public const string SEPERATOR = "_";
    public const string LANGUAGE_KEY = "LANGUAGE";

    public static string Translate(string toBeTranslatedId, params string[] args)
    {
        string translated = Localization.getInstance().GetString(toBeTranslatedId);
        return string.Format(translated, args);
    }

    public static void SetLanguage(Language lang)
    {
        Localization.getInstance().SetLanguage(lang);
    }
}
