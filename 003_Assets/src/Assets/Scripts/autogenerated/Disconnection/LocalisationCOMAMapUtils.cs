using System;
using System.Collections.Generic;
using TeldaLio;

/// <summary>
/// The game's texts per language come from CoMa: every text of a language is a key under the tag named after
/// the language key (lang_eng, lang_hind). Choosing a language sets it everywhere it is kept.
/// </summary>
public static class LocalisationCOMAMapUtils
{
    public static Dictionary<string, string> GetLocalisedtextForLanguage(string languageKey)
    {
        Dictionary<string, string> texts = new Dictionary<string, string>();
        Dictionary<string, object> comaTexts = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).GetMapFromTag(languageKey);
        foreach (KeyValuePair<string, object> text in comaTexts)
        {
            texts[text.Key] = Convert.ToString(text.Value);
        }
        return texts;
    }

    // The language of a language key; an unknown key is English.
    public static Language GetSelectedLanguageEnum(string languageKey)
    {
        Language language;
        if (languageKey != null && Enum.TryParse(languageKey, out language))
        {
            return language;
        }
        return Language.lang_eng;
    }

    // Makes the language the active one: kept by the localisation manager (and the PersistentDB), used by the
    // translations, and put in the UI state so the screens localise themselves again.
    public static void SelectLanguage(string languageKey, RLocalizationManager localizationManager)
    {
        localizationManager.SetActiveLanguage(languageKey);
        LocalizationManager.SetLanguage(GetSelectedLanguageEnum(languageKey));
        LanguageUpdateActionDispatchers.SetNewLanguage(languageKey);
    }
}
