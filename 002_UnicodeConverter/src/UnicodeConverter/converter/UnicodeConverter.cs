using System;
using Unity8bitConverter.common;
using Unity8bitConverter.font;

namespace Unity8bitConverter
{
	/*
	 * This is the UnicodeConverter implementation class.
	 * 
	 * To convert Unicode text to a stream of 8-bit glyph codes, the class is to be instantiated and
	 * the Convert function called, passing the Unicode string and language code to it.
	 * This instanitiation and function call may be repeated as necessary.
	 * 
	 * This gives a flexibility of not having  create too many instances and making the call
	 * discretely with partial data as and when required
	 * 
	 * This implementation has some flow details which could be confusing as to why it is tpop built or why a decision
	 * has been taken. Most important to know is that this particular implementation does NOT ADHERE to
	 * the modifier and diacritic GlyphSET defined in the Unicode Standard.
	 * 
	 * For a Unicode coversion, the code table and parsing logic has to be modified.
	 * 
	 * */
	public class UnicodeConverter: IConverter {

		private Syllable syl;
	
		/// <summary>
		/// Must run before Convert, because syl is only assigned here and a script run with syl
		/// still null would throw.
		/// </summary>
		public void Initialize()  // Initialize the conversion instance
		{
			Console.WriteLine ("Starting Initialization");
			FontLoader.loadfont ();
			Console.WriteLine ("After fontloading");
			syl = new Syllable ();
			Console.WriteLine ("Starting Initialization ends");
		}
		
		/// <summary>
		/// Returns the first code point of the language's 128-point Unicode block. Masking a char
		/// with 0xFF80 gives that value only for chars inside the block. Unknown codes return '\0',
		/// so plain ASCII then counts as in-script.
		/// </summary>
		public char getLangMask(int lang){ // gets the language mask of the Unicode which is bit pattern of artitecture standard
			// should have used constants
			switch (lang) {
			case 0:
				return '\u0900'; 
			case 1:
				return '\u0A80'; 
			case 2:
				return '\u0A00'; 
			case 3:
				return '\u0980'; 
			case 4:
				return '\u0B80'; 
			case 5:
				return '\u0D00'; 
			case 6:
				return '\u0C00'; 
			case 7:
				return  '\u0C80';
			default:
				return '\0';
			}
		}


		public string Convert(string given, int Lang){

		byte[] info = new byte[given.Length + 1];
		// The extra slot keeps the read of result[pointer] in the run scans in bounds.
		char[] result = new char[given.Length + 1];
		char[] finresult = new char[(given.Length) * 5];
		char[] syllableResult = new char[40] ;
		int m;
		int progress = 0;
		int pointer = 0;
		char langmask;
		int getlang = Lang;
		int p;

	
		langmask = getLangMask (getlang);

		int j;
		/** Unicode modification conversion code**/
		for(j=0; j<given.Length; j++)
		{
		// ZWJ is never stored. It only turns a consonant plus virama into its atomic form, e.g.
		// U+09A4 U+09CD ZWJ becomes U+09CE, and pointer-- drops the virama.
		if (  given [j] != '\u200d')
		{
			result[pointer] = given[j];
			// Keeps the offset within the block, e.g. U+0915 gives 0x15.
			info[pointer++] = (byte )( given [j] & 0x7F);
		}else if(pointer >=2 )
		{
			if (result [pointer -1] == '\u09cd' && result [pointer - 2] == '\u09a4' )
			{
				result [pointer - 2] = '\u09ce';
				info [pointer - 2] = 0xCE;
				pointer--;
			}
			else if (result [pointer -1] == '\u0d4d' )
			{
				if(result [pointer - 2] == '\u0d23'){
					result [pointer - 2] = '\u0d7a';
					info [pointer - 2] = 0x7A;
					pointer--;
				} else if(result [pointer - 2] == '\u0d28'){
					result [pointer - 2] = '\u0d7b';
					info [pointer - 2] = 0x7B;
					pointer--;
				}else if(result [pointer - 2] == '\u0d30'){
					result [pointer - 2] = '\u0d7c';
					info [pointer - 2] = 0x7C;
					pointer--;
				} else if(result [pointer - 2] == '\u0d32'){
					result [pointer - 2] = '\u0d7d';
					info [pointer - 2] = 0x7D;
					pointer--;
				} else if(result [pointer - 2] == '\u0d33'){
					result [pointer - 2] = '\u0d7e';
					info [pointer - 2] = 0x7E;
					pointer--;
				}
			}
		}

		}

		/** End of Unicode Modification **/	
		
		p = 0;
		
		// Each pass takes one run of chars that are all in the script block or all outside it, and
		// q is the run's length.
		for(j=0; j<pointer; )
		{ 

			int q = 1;

		if((result[j] & 0xFF80) == langmask)
		{
			while((result[j+q] & 0xFF80) == langmask)
			{
				if (j + q == pointer) break;
				q++;
			}
				
		}
		else
 		{
			while((result[j+q] & 0xFF80) != langmask)
			{
				if (j + q == pointer) break;
				q++;
			}
		}

			if((result[j] & 0xFF80) == langmask)
			{
			while(q > 0)
			{
				if (Lang == RevLangConstants.Lang_Hindi)
					p = syl.parseSyllable_DV(result, q, j);
				else if (Lang == RevLangConstants.Lang_Bengali)
					p = syl.parseSyllable_BN(result, q, j);
				else if (Lang == RevLangConstants.Lang_Punjabi)
					p = syl.parseSyllable_PN(result, q, j);
				else
					p = syl.parseSyllable_DFLT(result ,q, j);

						/***
						 * Syllable will be encoded here to give the appropriate glyphs.
						 * ***/
								
			m = syl.Convert(info, p, j, Lang, syllableResult);
			// syl.Convert must consume at least one char, or this loop never ends.
			j = j + m;
			q -= m;
			m = 0;
			// Every syllable adds exactly Syllable.NO_OF_GLYPH chars, whatever m is.
			for (;m<Syllable.NO_OF_GLYPH;m++)
			{
				
				finresult[progress] = syllableResult[m]; 
				progress++; 
						
			}


			}

			continue;

		}

			while(q > 0)
			{
			// Outside the script, text is copied unchanged except that ZWNJ is dropped.
			if(result[j]!='\u200c') {	
				finresult[progress++] = result[j];
			}
			j++;
			q--;
			}

		}

		return new string(finresult, 0, progress);
		}

	}

}
