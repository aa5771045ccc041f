using System.Collections.Generic;
using TeldaLio;

/// <summary>
/// Translates English texts (and text ids) into the chosen language, from the CoMa texts of both languages:
/// a text whose key has a text in the chosen language is replaced by it; any other text stays as it is.
/// </summary>
public class Localization
{
    private static Localization _Instance = null;

    private Language CurrentLanguage = Language.lang_eng;
    private Dictionary<string, string> Translations = new Dictionary<string, string>();
    private bool IsBuiltFromComa = false;

    private Localization()
    {
    }

    public static Localization getInstance()
    {
        if (_Instance == null)
        {
            _Instance = new Localization();
        }
        return _Instance;
    }

    public void SetLanguage(Language lang)
    {
        CurrentLanguage = lang;
        BuildTranslations();
    }

    public string GetString(string id)
    {
        if (id == null)
        {
            return string.Empty;
        }
        if (!IsBuiltFromComa)
        {
            BuildTranslations();
        }
        string translated;
        return Translations.TryGetValue(id, out translated) ? translated : id;
    }

    // The CoMa texts are read once CoMa is ready; until then every text stays as it is.
    private void BuildTranslations()
    {
        Translations = new Dictionary<string, string>();
        IsBuiltFromComa = MMWrapperBS.IsComaReady;
        if (!IsBuiltFromComa || CurrentLanguage == Language.lang_eng)
        {
            return;
        }
        Dictionary<string, string> english = LocalisationCOMAMapUtils.GetLocalisedtextForLanguage(Language.lang_eng.ToString());
        Dictionary<string, string> chosen = LocalisationCOMAMapUtils.GetLocalisedtextForLanguage(CurrentLanguage.ToString());
        foreach (KeyValuePair<string, string> text in chosen)
        {
            Translations[text.Key] = text.Value;
            string englishText;
            if (english.TryGetValue(text.Key, out englishText) && !string.IsNullOrEmpty(englishText))
            {
                Translations[englishText] = text.Value;
            }
        }
        MiviVo.Info("Localization: ", Translations.Count, " texts for ", CurrentLanguage);
    }
}
