using System.Linq;
using Unity8bitConverter;
using Unity8bitConverter.common;
using Xunit;

namespace Ludo.Tests
{
    public class UnicodeConverterTests
    {
        static readonly UnicodeConverter Converter = Start();

        static UnicodeConverter Start()
        {
            var converter = new UnicodeConverter();
            converter.Initialize();
            return converter;
        }

        static int[] Glyphs(string text, int lang) { return Converter.Convert(text, lang).Select(c => (int)c).ToArray(); }

        [Fact]
        public void DevanagariPutsTheIMatraFirstAndMapsConjuncts()
        {
            Assert.Equal(new[] { 0xBF, 0x95 }, Glyphs("कि", RevLangConstants.Lang_Hindi));
            Assert.Equal(new[] { 0xD7 }, Glyphs("क्ष", RevLangConstants.Lang_Hindi));
            Assert.Equal(new[] { 0xA7, 0xAE, 0xD1 }, Glyphs("धर्म", RevLangConstants.Lang_Hindi));
        }

        [Fact]
        public void BengaliAndGurmukhiFollowTheirOwnSyllables()
        {
            Assert.Equal(new[] { 0x85, 0xB4, 0xBE, 0xAA }, Glyphs("অ্যাপ", RevLangConstants.Lang_Bengali));
            Assert.Equal(new[] { 0xBF, 0xF2, 0xB9 }, Glyphs("ੲਿਹ", RevLangConstants.Lang_Punjabi));
        }

        [Fact]
        public void AsciiPassesThrough()
        {
            Assert.Equal("Ludo King 2024: roll the dice!", Converter.Convert("Ludo King 2024: roll the dice!", RevLangConstants.Lang_Hindi));
        }
    }
}
