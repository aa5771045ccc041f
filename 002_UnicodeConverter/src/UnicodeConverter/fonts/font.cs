namespace Unity8bitConverter.font
{
	/** GLYPH MAP Structure  for Converting consecutive Unicode points to 
	 * a composite glyph
	 * **/

	public class GlyphMap{
		/// <summary>
		/// Each length field is a byte, so it holds at most 255.
		/// </summary>
		public byte lhslen;
		public byte rhslen;
		public char[] LHS;
		public char[] RHS;


	}

	/** DIACRITIC MAP Structure  for Converting consecutive Unicode points 
	 *  to a composite glyph (single point/diacrtic composition) 
	 * **/
	public class DiacriticMap{
		public byte lhslen;
		public char[] LHS;
		/// <summary>
		/// A single char, so every sequence in this map collapses to one point, unlike GlyphMap.
		/// </summary>
		public char RHS;
	}

	/** GLYPH PROPERTIES Structure  for conversion of glyph to property
	 * 
	 * **/
	public class PropertyGlyphs{
		public char glyph;
		public byte property;
	}

	/** Substitutiom pattern identification                        
	 * **/
	public class SubstitutionGlyphs{
		public char glyph;
		public byte length;
		public byte mask;
		public byte[] baseType;
		public char[] substituteGlyph;
	}
	
	/** Combination Glyphs: When the input syllable is to be modified in case of diacritic
	 *  combination like repha etc. this provides the sequence. 
	 * 
	 * */
	public class CombinationGlyphs{
		public char glyph;
		public byte diacritic_count;
		public byte[] diacritic;
	}
	
	public class kerning{
		public char glyph;
		public char kernglyph;
	}
}
