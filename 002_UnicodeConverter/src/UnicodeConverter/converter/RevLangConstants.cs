// The language ids of the Reverie Unity8bitConverter SDK (its file is not in the first commit); 0..7 match UnicodeConverter.getLangMask.
namespace Unity8bitConverter.common
{
    public static class RevLangConstants
    {
        public const int Lang_Hindi = 0;      // Devanagari
        public const int Lang_Gujarati = 1;
        public const int Lang_Punjabi = 2;    // Gurmukhi
        public const int Lang_Bengali = 3;
        public const int Lang_Tamil = 4;
        public const int Lang_Malayalam = 5;
        public const int Lang_Telugu = 6;
        public const int Lang_Kannada = 7;
        public const int Lang_English = 8;    // no Indic block: text passes through unchanged
    }
}
