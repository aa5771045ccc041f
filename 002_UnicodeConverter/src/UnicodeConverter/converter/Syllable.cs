// The syllable parser and encoder of the Reverie Unity8bitConverter SDK (not in the first commit): splits Indic text into syllables and maps each to 8-bit glyph codes.
using System;
using System.Collections.Generic;
using Unity8bitConverter.common;
using Unity8bitConverter.font;

namespace Unity8bitConverter
{
    /*
     * A syllable is: a consonant (with its nukta), more consonants joined by a virama, then vowel signs,
     * nukta and modifiers (anusvara, candrabindu, visarga...); or an independent vowel with its modifiers;
     * anything else stands alone. Encoding follows the 8-bit fonts: pre-base vowel signs first, then the
     * consonants and the other signs, then the reph, then the modifiers.
     */
    public class Syllable
    {
        public const int MAX_SYLLABLE = 16;    // letters taken at once: at most 2 glyphs each fit the caller's 40
        public static int NO_OF_GLYPH;         // glyphs written by the last Convert

        public int parseSyllable_DV(char[] text, int len, int start)
        {
            return Parse(text, len, start, FontLoader.Table(RevLangConstants.Lang_Hindi), false, false);
        }

        // Bengali: a vowel takes ya-phala (অ্যা, the English "a" sound).
        public int parseSyllable_BN(char[] text, int len, int start)
        {
            return Parse(text, len, start, FontLoader.Table(RevLangConstants.Lang_Bengali), false, true);
        }

        // Gurmukhi: the vowel bearers (ੳ ਅ ੲ) take vowel signs as a consonant does (ੲ + ਿ is ਇ).
        public int parseSyllable_PN(char[] text, int len, int start)
        {
            return Parse(text, len, start, FontLoader.Table(RevLangConstants.Lang_Punjabi), true, false);
        }

        public int parseSyllable_DFLT(char[] text, int len, int start)
        {
            return Parse(text, len, start, FontLoader.ForBlock(text[start]), false, false);
        }

        int Parse(char[] text, int len, int start, FontTable t, bool vowelTakesSigns, bool vowelTakesPhala)
        {
            if (t == null || len <= 1)
            {
                return 1;
            }
            int end = start + Math.Min(len, MAX_SYLLABLE);
            int i = start + 1;
            byte first = t.CharProperty(text[start]);
            char[] glyphs;
            if (first == FontTable.Consonant)
            {
                while (true)
                {
                    while (i < end && t.CharProperty(text[i]) == FontTable.Nukta)
                    {
                        i++;
                    }
                    if (i + 1 < end && t.CharProperty(text[i]) == FontTable.Virama && t.CharProperty(text[i + 1]) == FontTable.Consonant
                        && (!t.noJoin || t.Match(text, start, end, out glyphs) > i + 1 - start))
                    {
                        i += 2;
                        continue;
                    }
                    break;
                }
            }
            else if (first == FontTable.Vowel)
            {
                if (vowelTakesPhala && t.Match(text, i, end, out glyphs) == 2 && t.CharProperty(text[i]) == FontTable.Virama)
                {
                    i += 2;
                }
                if (!vowelTakesSigns)
                {
                    while (i < end && (t.CharProperty(text[i]) == FontTable.Modifier || t.CharProperty(text[i]) == FontTable.Nukta))
                    {
                        i++;
                    }
                    return i - start;
                }
            }
            else
            {
                return 1;
            }
            while (i < end)
            {
                byte k = t.CharProperty(text[i]);
                if (k != FontTable.Matra && k != FontTable.PreBase && k != FontTable.Nukta && k != FontTable.Modifier && k != FontTable.Virama)
                {
                    break;
                }
                i++;
            }
            return i - start;
        }

        public int Convert(byte[] info, int p, int start, int lang, char[] outGlyphs)
        {
            FontTable t = FontLoader.Table(lang);
            int n = 0;
            if (t == null)
            {
                for (; n < p; n++)
                {
                    outGlyphs[n] = (char)info[start + n];
                }
                NO_OF_GLYPH = n;
                return p;
            }
            char[] u = new char[p];
            for (int k = 0; k < p; k++)
            {
                u[k] = (char)(t.block | (info[start + k] & 0x7F));
            }
            List<char> pre = new List<char>();
            List<char> body = new List<char>();
            List<char> mods = new List<char>();
            char reph = '\0';
            bool conjunct = false;
            int at = 0;
            while (at < p)
            {
                char[] glyphs;
                int len = t.Match(u, at, p, out glyphs);
                if (len > 0 && glyphs.Length == 1 && t.Property(glyphs[0]) == FontTable.Reph)
                {
                    if (at == 0 && len < p && t.CharProperty(u[len]) == FontTable.Consonant)
                    {
                        reph = glyphs[0];
                        at = len;
                        continue;
                    }
                    len = 0;
                }
                if (len == 0)
                {
                    len = 1;
                    glyphs = new char[] { t.Glyph(u[at]) };
                }
                for (int k = at; k < at + len; k++)
                {
                    conjunct |= k + 1 < p && t.CharProperty(u[k]) == FontTable.Virama;
                }
                foreach (char g in glyphs)
                {
                    byte property = t.Property(g);
                    if (property == FontTable.PreBase)
                    {
                        pre.Add(g);
                    }
                    else if (property == FontTable.Modifier)
                    {
                        mods.Add(g);
                    }
                    else
                    {
                        body.Add(Substitute(t, g, body.Count > 0 ? body[body.Count - 1] : '\0'));
                    }
                }
                at += len;
            }
            if (conjunct)
            {
                for (int k = 0; k < pre.Count; k++)
                {
                    foreach (kerning kern in t.kernings)
                    {
                        if (kern.glyph == pre[k])
                        {
                            pre[k] = kern.kernglyph;
                        }
                    }
                }
            }
            if (reph != '\0')
            {
                reph = Combine(t, reph, mods);
            }
            foreach (char g in pre)
            {
                outGlyphs[n++] = g;
            }
            foreach (char g in body)
            {
                outGlyphs[n++] = g;
            }
            if (reph != '\0')
            {
                outGlyphs[n++] = reph;
            }
            foreach (char g in mods)
            {
                outGlyphs[n++] = g;
            }
            NO_OF_GLYPH = n;
            return p;
        }

        // The glyph's form after the glyph before it (e.g. a below-base vowel sign under a below-base consonant form).
        static char Substitute(FontTable t, char glyph, char before)
        {
            byte type = t.Property(before);
            foreach (SubstitutionGlyphs sub in t.substitutions)
            {
                if (sub.glyph != glyph || (sub.mask & (1 << type)) == 0)
                {
                    continue;
                }
                for (int i = 0; i < sub.length; i++)
                {
                    if (sub.baseType[i] == type)
                    {
                        return sub.substituteGlyph[i];
                    }
                }
            }
            return glyph;
        }

        // The reph drawn together with the modifiers of a CombinationGlyphs entry; those modifiers leave the list.
        static char Combine(FontTable t, char reph, List<char> mods)
        {
            foreach (CombinationGlyphs comb in t.combinations)
            {
                bool all = true;
                for (int i = 0; i < comb.diacritic_count; i++)
                {
                    all &= mods.Contains((char)(0x80 | comb.diacritic[i]));
                }
                if (all)
                {
                    for (int i = 0; i < comb.diacritic_count; i++)
                    {
                        mods.Remove((char)(0x80 | comb.diacritic[i]));
                    }
                    return comb.glyph;
                }
            }
            return reph;
        }
    }
}
