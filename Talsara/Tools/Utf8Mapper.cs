namespace Talsara.Tools
{
	public static class Utf8Mapper
	{
		#region Methods

		/// <summary>
		/// Maps digits, + - = ( ) and the letters a e o x h k l m n p s t to their subscript forms.
		/// Any other char is returned unchanged. All targets lie in the Basic Multilingual Plane,
		/// so [0] is the whole character.
		/// </summary>
		public static char GetSubscriptChar(char c)
		{
			switch ((int)c)
			{
				case 48: { return char.ConvertFromUtf32(8320)[0]; }//	'0'	8320	0x2080	SUBSCRIPT ZERO
				case 49: { return char.ConvertFromUtf32(8321)[0]; }//	'1'	8321	0x2081	SUBSCRIPT ONE
				case 50: { return char.ConvertFromUtf32(8322)[0]; }//	'2'	8322	0x2082	SUBSCRIPT TWO
				case 51: { return char.ConvertFromUtf32(8323)[0]; }//	'3'	8323	0x2083	SUBSCRIPT THREE
				case 52: { return char.ConvertFromUtf32(8324)[0]; }//	'4'	8324	0x2084	SUBSCRIPT FOUR
				case 53: { return char.ConvertFromUtf32(8325)[0]; }//	'5'	8325	0x2085	SUBSCRIPT FIVE
				case 54: { return char.ConvertFromUtf32(8326)[0]; }//	'6'	8326	0x2086	SUBSCRIPT SIX
				case 55: { return char.ConvertFromUtf32(8327)[0]; }//	'7'	8327	0x2087	SUBSCRIPT SEVEN
				case 56: { return char.ConvertFromUtf32(8328)[0]; }//	'8'	8328	0x2088	SUBSCRIPT EIGHT
				case 57: { return char.ConvertFromUtf32(8329)[0]; }//	'9'	8329	0x2089	SUBSCRIPT NINE
				case 97: { return char.ConvertFromUtf32(8336)[0]; }//	'a'	8336	0x2090	LATIN SUBSCRIPT SMALL LETTER A
				case 101: { return char.ConvertFromUtf32(8337)[0]; }//	'e'	8337	0x2091	LATIN SUBSCRIPT SMALL LETTER E
				case 111: { return char.ConvertFromUtf32(8338)[0]; }//	'o'	8338	0x2092	LATIN SUBSCRIPT SMALL LETTER O
				case 120: { return char.ConvertFromUtf32(8339)[0]; }//	'x'	8339	0x2093	LATIN SUBSCRIPT SMALL LETTER X
				case 104: { return char.ConvertFromUtf32(8341)[0]; }//	'h'	8341	0x2095	LATIN SUBSCRIPT SMALL LETTER H
				case 107: { return char.ConvertFromUtf32(8342)[0]; }//	'k'	8342	0x2096	LATIN SUBSCRIPT SMALL LETTER K
				case 108: { return char.ConvertFromUtf32(8343)[0]; }//	'l'	8343	0x2097	LATIN SUBSCRIPT SMALL LETTER L
				case 109: { return char.ConvertFromUtf32(8344)[0]; }//	'm'	8344	0x2098	LATIN SUBSCRIPT SMALL LETTER M
				case 110: { return char.ConvertFromUtf32(8345)[0]; }//	'n'	8345	0x2099	LATIN SUBSCRIPT SMALL LETTER N
				case 112: { return char.ConvertFromUtf32(8346)[0]; }//	'p'	8346	0x209A	LATIN SUBSCRIPT SMALL LETTER P
				case 115: { return char.ConvertFromUtf32(8347)[0]; }//	's'	8347	0x209B	LATIN SUBSCRIPT SMALL LETTER S
				case 116: { return char.ConvertFromUtf32(8348)[0]; }//	't'	8348	0x209C	LATIN SUBSCRIPT SMALL LETTER T
				case '+': { return char.ConvertFromUtf32(8330)[0]; }//	'+'	8330	0x208A	SUBSCRIPT PLUS SIGN
				case '-': { return char.ConvertFromUtf32(8331)[0]; }//'-'	8331	0x208B	SUBSCRIPT MINUS
				case '=': { return char.ConvertFromUtf32(8332)[0]; }//	'='	8332	0x208C	SUBSCRIPT EQUALS SIGN
				case '(': { return char.ConvertFromUtf32(8333)[0]; }//	'('	8333	0x208D	SUBSCRIPT LEFT PARENTHESIS
				case ')': { return char.ConvertFromUtf32(8334)[0]; }//	')'	8334	0x208E	SUBSCRIPT RIGHT PARENTHESIS
				default:
					{
						return c;
					}
			}
		}

		/// <summary>
		/// Only digits, n and + - = ( ) are mapped. 1, 2 and 3 come from Latin-1 (185, 178, 179),
		/// and the rest from the 0x2070 block. Any other char is returned unchanged.
		/// </summary>
		public static char GetSuperscriptChar(char c)
		{
			switch ((int)c)
			{
				case 48: { return char.ConvertFromUtf32(8304)[0]; }//	'0'	8304	0x2070	SUPERSCRIPT ZERO
				case 49: { return char.ConvertFromUtf32(185)[0]; }//	'1'	185	0x00B9	SUPERSCRIPT ONE
				case 50: { return char.ConvertFromUtf32(178)[0]; }//	'2'	178	0x00B2	SUPERSCRIPT TWO
				case 51: { return char.ConvertFromUtf32(179)[0]; }//	'3'	179	0x00B3	SUPERSCRIPT THREE
				case 52: { return char.ConvertFromUtf32(8308)[0]; }//	'4'	8308	0x2074	SUPERSCRIPT FOUR
				case 53: { return char.ConvertFromUtf32(8309)[0]; }//	'5'	8309	0x2075	SUPERSCRIPT FIVE
				case 54: { return char.ConvertFromUtf32(8310)[0]; }//	'6'	8310	0x2076	SUPERSCRIPT SIX
				case 55: { return char.ConvertFromUtf32(8311)[0]; }//	'7'	8311	0x2077	SUPERSCRIPT SEVEN
				case 56: { return char.ConvertFromUtf32(8312)[0]; }//	'8'	8312	0x2078	SUPERSCRIPT EIGHT
				case 57: { return char.ConvertFromUtf32(8313)[0]; }//	'9'	8313	0x2079	SUPERSCRIPT NINE
				case 110: { return char.ConvertFromUtf32(8319)[0]; }//	'n'	8319	0x207F	SUPERSCRIPT LATIN SMALL LETTER N
				case '+': { return char.ConvertFromUtf32(8314)[0]; }//'+'	8314	0x207A	SUPERSCRIPT PLUS SIGN
				case '-':{ return char.ConvertFromUtf32(8315)[0]; }//	'-'	8315	0x207B	SUPERSCRIPT MINUS
				case '=': { return char.ConvertFromUtf32(8316)[0]; }//	'='	8316	0x207C	SUPERSCRIPT EQUALS SIGN
				case '(':{ return char.ConvertFromUtf32(8317)[0]; }//	'('	8317	0x207D	SUPERSCRIPT LEFT PARENTHESIS
				case ')':{ return char.ConvertFromUtf32(8318)[0]; }//	')'	8318	0x207E	SUPERSCRIPT RIGHT PARENTHESIS
				default:
					{
						return c;
					}
			}
		}

		/// <summary>
		/// Accepts the whole run 8320–8348, including 8335 and schwa, which GetSubscriptChar never
		/// produces. This makes the test wider than the mapping.
		/// </summary>
		public static bool IsSubscript(char c)
		{
			switch ((int)c)
			{
				case 8320:	//	'0'	8320	0x2080	SUBSCRIPT ZERO
				case 8321:	//	'1'	8321	0x2081	SUBSCRIPT ONE
				case 8322:	//	'2'	8322	0x2082	SUBSCRIPT TWO
				case 8323:	//	'3'	8323	0x2083	SUBSCRIPT THREE
				case 8324:	//	'4'	8324	0x2084	SUBSCRIPT FOUR
				case 8325:	//	'5'	8325	0x2085	SUBSCRIPT FIVE
				case 8326:	//	'6'	8326	0x2086	SUBSCRIPT SIX
				case 8327:	//	'7'	8327	0x2087	SUBSCRIPT SEVEN
				case 8328:	//	'8'	8328	0x2088	SUBSCRIPT EIGHT
				case 8329:	//	'9'	8329	0x2089	SUBSCRIPT NINE

				case 8330:	//	'+'	8330	0x208A	SUBSCRIPT PLUS SIGN
				case 8331:	//'-'	8331	0x208B	SUBSCRIPT MINUS
				case 8332:	//	'='	8332	0x208C	SUBSCRIPT EQUALS SIGN
				case 8333:	//	'('	8333	0x208D	SUBSCRIPT LEFT PARENTHESIS
				case 8334:	//	')'	8334	0x208E	SUBSCRIPT RIGHT PARENTHESIS
				case 8335:	// UNDEFINED

				case 8336:	//	a'	8336	0x2090	LATIN SUBSCRIPT SMALL LETTER A
				case 8337:	//	'e'	8337	0x2091	LATIN SUBSCRIPT SMALL LETTER E
				case 8338:	//	'o'	8338	0x2092	LATIN SUBSCRIPT SMALL LETTER O
				case 8339:	//	'x'	8339	0x2093	LATIN SUBSCRIPT SMALL LETTER X
				case 8340:	//		8340	0x2094	LATIN SUBSCRIPT SMALL LETTER SCHWA
				case 8341:	//	'h'	8341	0x2095	LATIN SUBSCRIPT SMALL LETTER H
				case 8342:	//	'k'	8342	0x2096	LATIN SUBSCRIPT SMALL LETTER K
				case 8343:	//	'l'	8343	0x2097	LATIN SUBSCRIPT SMALL LETTER L
				case 8344:	//	'm'	8344	0x2098	LATIN SUBSCRIPT SMALL LETTER M
				case 8345:	//	'n'	8345	0x2099	LATIN SUBSCRIPT SMALL LETTER N
				case 8346:	//	'p'	8346	0x209A	LATIN SUBSCRIPT SMALL LETTER P
				case 8347:	//	's'	8347	0x209B	LATIN SUBSCRIPT SMALL LETTER S
				case 8348:	//	't'	8348	0x209C	LATIN SUBSCRIPT SMALL LETTER T
					{
						return true;
					}

			}
			return false;
		}

		/// <summary>
		/// Accepts 8304–8319 plus 178, 179 and 185. This includes 8306, 8307 and the superscript i,
		/// none of which GetSuperscriptChar produces.
		/// </summary>
		public static bool IsSuperscript(char c)
		{
			//http://www.unicode.org/charts/ -> Superscripts and subscripts
			switch ((int)c)
			{
				case 178:	//	'2'	178	0x00B2	SUPERSCRIPT TWO
				case 179:	//	'3'	179	0x00B3	SUPERSCRIPT THREE
				case 185:	//	'1'	185	0x00B9	SUPERSCRIPT ONE
				case 8304:	//	'0'	8304	0x2070	SUPERSCRIPT ZERO
				case 8305:	//	'i'	8305	0x2071	SUPERSCRIPT LATIN SMALL LETTER I
				case 8306:	// UNDEFINED
				case 8307:	// UNDEFINED
				case 8308:	//	'4'	8308	0x2074	SUPERSCRIPT FOUR
				case 8309:	//	'5'	8309	0x2075	SUPERSCRIPT FIVE
				case 8310:	//	'6'	8310	0x2076	SUPERSCRIPT SIX
				case 8311:	//	'7'	8311	0x2077	SUPERSCRIPT SEVEN
				case 8312:	//	'8'	8312	0x2078	SUPERSCRIPT EIGHT
				case 8313:	//	'9'	8313	0x2079	SUPERSCRIPT NINE
				case 8314:	//	'+'	8314	0x207A	SUPERSCRIPT PLUS SIGN
				case 8315:	//	'-'	8315	0x207B	SUPERSCRIPT MINUS
				case 8316:	//	'='	8316	0x207C	SUPERSCRIPT EQUALS SIGN
				case 8317:	//	'('	8317	0x207D	SUPERSCRIPT LEFT PARENTHESIS
				case 8318:	//	')'	8318	0x207E	SUPERSCRIPT RIGHT PARENTHESIS
				case 8319:	//	'n'	8319	0x207F	SUPERSCRIPT LATIN SMALL LETTER N
					{
						return true;
					}
			}
			return false;
		}

		/// <summary>
		/// True when either test accepts the char.
		/// </summary>
		public static bool IsSuperOrSubscript(char c)
		{
			return IsSubscript(c) || IsSuperscript(c);
		}
		#endregion
	}
}
