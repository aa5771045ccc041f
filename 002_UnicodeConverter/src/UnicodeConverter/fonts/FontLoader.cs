// The font loader of the Reverie Unity8bitConverter SDK (not in the first commit): reads the glyph tables from fonts/glyphs.txt in the build output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Unity8bitConverter.font
{
    public static class FontLoader
    {
        public const string FileName = "glyphs.txt";

        static List<FontTable> tables;

        public static void loadfont()
        {
            if (tables != null)
            {
                return;
            }
            tables = new List<FontTable>();
            string path = FindFile();
            if (path == null)
            {
                Console.WriteLine("FontLoader: fonts/" + FileName + " is missing from " + AppContext.BaseDirectory + "; text passes through unconverted");
                return;
            }
            FontTable table = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w[0] == "lang")
                {
                    table = new FontTable { lang = int.Parse(w[1]), block = (char)Hex(w[2]), noJoin = Array.IndexOf(w, "nojoin") > 2 };
                    tables.Add(table);
                }
                else if (w[0] == "map")
                {
                    int eq = Array.IndexOf(w, "=");
                    char[] lhs = Codes(w, 1, eq);
                    char[] rhs = Codes(w, eq + 1, w.Length);
                    table.glyphMaps.Add(new GlyphMap { lhslen = (byte)lhs.Length, rhslen = (byte)rhs.Length, LHS = lhs, RHS = rhs });
                }
                else if (w[0] == "dia")
                {
                    char[] lhs = Codes(w, 1, w.Length - 2);
                    table.diacriticMaps.Add(new DiacriticMap { lhslen = (byte)lhs.Length, LHS = lhs, RHS = (char)Hex(w[w.Length - 1]) });
                }
                else if (w[0] == "sub")
                {
                    SubstitutionGlyphs sub = new SubstitutionGlyphs { glyph = (char)Hex(w[1]), length = (byte)((w.Length - 2) / 2) };
                    sub.baseType = new byte[sub.length];
                    sub.substituteGlyph = new char[sub.length];
                    for (int i = 0; i < sub.length; i++)
                    {
                        sub.baseType[i] = (byte)FontTable.ClassLetters.IndexOf(w[2 + 2 * i]);
                        sub.substituteGlyph[i] = (char)Hex(w[3 + 2 * i]);
                        sub.mask |= (byte)(1 << sub.baseType[i]);
                    }
                    table.substitutions.Add(sub);
                }
                else if (w[0] == "comb")
                {
                    CombinationGlyphs comb = new CombinationGlyphs { glyph = (char)Hex(w[1]), diacritic_count = (byte)(w.Length - 3) };
                    comb.diacritic = new byte[comb.diacritic_count];
                    for (int i = 0; i < comb.diacritic_count; i++)
                    {
                        comb.diacritic[i] = (byte)(Hex(w[3 + i]) & 0x7F);
                    }
                    table.combinations.Add(comb);
                }
                else if (w[0] == "kern")
                {
                    table.kernings.Add(new kerning { glyph = (char)Hex(w[1]), kernglyph = (char)Hex(w[2]) });
                }
                else
                {
                    byte property = (byte)FontTable.ClassLetters.IndexOf(w[0]);
                    for (int i = 1; i < w.Length; i++)
                    {
                        string[] range = w[i].Split('-');
                        int last = Hex(range[range.Length - 1]);
                        for (int g = Hex(range[0]); g <= last; g++)
                        {
                            table.properties[g - 0x80].property = property;
                        }
                    }
                }
            }
        }

        public static FontTable Table(int lang)
        {
            foreach (FontTable table in tables)
            {
                if (table.lang == lang)
                {
                    return table;
                }
            }
            return null;
        }

        public static FontTable ForBlock(char code)
        {
            foreach (FontTable table in tables)
            {
                if (table.block == (code & 0xFF80))
                {
                    return table;
                }
            }
            return null;
        }

        static string FindFile()
        {
            string[] folders = { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(FontLoader).Assembly.Location) };
            foreach (string folder in folders)
            {
                if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, "fonts", FileName)))
                {
                    return Path.Combine(folder, "fonts", FileName);
                }
            }
            return null;
        }

        static char[] Codes(string[] w, int from, int to)
        {
            char[] codes = new char[to - from];
            for (int i = from; i < to; i++)
            {
                codes[i - from] = (char)Hex(w[i]);
            }
            return codes;
        }

        static int Hex(string s)
        {
            return int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
