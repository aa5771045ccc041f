// The glyph tables of one language's 8-bit font (part of the Reverie Unity8bitConverter SDK that is not in the first commit), filled by FontLoader.
using System.Collections.Generic;

namespace Unity8bitConverter.font
{
    public class FontTable
    {
        // PropertyGlyphs.property: the role of a glyph in a syllable. Letters as in fonts/glyphs.txt.
        public const string ClassLetters = "XCVBMHNPDR";
        public const byte Other = 0, Consonant = 1, Vowel = 2, BelowBase = 3, Matra = 4, Virama = 5, Nukta = 6, PreBase = 7, Modifier = 8, Reph = 9;

        public int lang;
        public char block;      // first code point of the Unicode block; its letters sit on glyph 0x80 + (code - block)
        public bool noJoin;     // a virama ends the syllable unless a GlyphMap entry joins the letters (Tamil)
        public PropertyGlyphs[] properties = new PropertyGlyphs[128];    // by glyph - 0x80
        public List<GlyphMap> glyphMaps = new List<GlyphMap>();
        public List<DiacriticMap> diacriticMaps = new List<DiacriticMap>();
        public List<SubstitutionGlyphs> substitutions = new List<SubstitutionGlyphs>();
        public List<CombinationGlyphs> combinations = new List<CombinationGlyphs>();
        public List<kerning> kernings = new List<kerning>();

        public FontTable()
        {
            for (int i = 0; i < 128; i++)
            {
                properties[i] = new PropertyGlyphs { glyph = (char)(0x80 + i), property = Other };
            }
        }

        public char Glyph(char code)
        {
            return (char)(0x80 | (code & 0x7F));
        }

        public byte Property(char glyph)
        {
            if (glyph < 0x80 || glyph > 0xFF)
            {
                return Other;
            }
            return properties[glyph - 0x80].property;
        }

        public byte CharProperty(char code)
        {
            if ((code & 0xFF80) != block)
            {
                return Other;
            }
            return Property(Glyph(code));
        }

        // Longest GlyphMap or DiacriticMap entry whose letters start at text[at]; returns its length (0 when none) and its glyphs.
        public int Match(char[] text, int at, int end, out char[] glyphs)
        {
            int best = 0;
            glyphs = null;
            foreach (GlyphMap map in glyphMaps)
            {
                if (map.lhslen > best && Same(map.LHS, text, at, end))
                {
                    best = map.lhslen;
                    glyphs = map.RHS;
                }
            }
            foreach (DiacriticMap map in diacriticMaps)
            {
                if (map.lhslen > best && Same(map.LHS, text, at, end))
                {
                    best = map.lhslen;
                    glyphs = new char[] { map.RHS };
                }
            }
            return best;
        }

        static bool Same(char[] lhs, char[] text, int at, int end)
        {
            if (at + lhs.Length > end)
            {
                return false;
            }
            for (int i = 0; i < lhs.Length; i++)
            {
                if (text[at + i] != lhs[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
