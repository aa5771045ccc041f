/// <summary>
/// The languages the game offers; each name is the language key its CoMa texts are tagged with.
/// </summary>
public enum Language
{
    lang_eng,
    lang_hind
}
