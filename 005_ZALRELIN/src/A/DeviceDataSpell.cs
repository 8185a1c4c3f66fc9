/*
 * Converts text, mainly Chinese characters, into spelling strings built from lookup tables. The
 * public GetSpell hands the text to the nested PinyinHelper, which trims it, rewrites or strips a
 * fixed set of substrings, cuts it to a maximum length, and may return it unchanged when a pattern
 * matches all of it. Otherwise each character that matches a second pattern goes first to
 * ConvertToSpell, which walks its encoded bytes. When that throws, a signed two-byte code is
 * looked up by range in codeTable and mapped to spellTable. Characters that fail the pattern are
 * copied as they are.
 */
using System;

namespace A
{
	/// <summary>
	/// 拼音助手
	/// </summary>
	public static partial class DeviceDataSpell
	{
		/// <summary>
		/// 字索引表
		/// </summary>
		private static readonly string[] spellIndex = {WOJ.I(35811),WOJ.I(35819),WOJ.I(35828),WOJ.I(35835),WOJ.I(35839),WOJ.I(35843),WOJ.I(35848),WOJ.I(35854),
											WOJ.I(35861),WOJ.I(35865),WOJ.I(35871),WOJ.I(35879),WOJ.I(35886),WOJ.I(35893),WOJ.I(35897),WOJ.I(35903),
											WOJ.I(35908),WOJ.I(35913),WOJ.I(35920),WOJ.I(35925),WOJ.I(35934),WOJ.I(35940),WOJ.I(35949),WOJ.I(35955),
											WOJ.I(35962),WOJ.I(35968),WOJ.I(35976),WOJ.I(35982),WOJ.I(35989),WOJ.I(35996),WOJ.I(36004),WOJ.I(36008),
											WOJ.I(36012),WOJ.I(36019),WOJ.I(36024),WOJ.I(36030),WOJ.I(36037),WOJ.I(36042),WOJ.I(36048),WOJ.I(36053),
											WOJ.I(36057),WOJ.I(36064),WOJ.I(36069),WOJ.I(36075),WOJ.I(36080),WOJ.I(36086),WOJ.I(36092),WOJ.I(36097),
											WOJ.I(36103),WOJ.I(36108),WOJ.I(36113),WOJ.I(36120),WOJ.I(36125),WOJ.I(36131),WOJ.I(36136),WOJ.I(36141),
											WOJ.I(36148),WOJ.I(36153),WOJ.I(36158),WOJ.I(36161),WOJ.I(36166),WOJ.I(36171),WOJ.I(36176),WOJ.I(36181)	};

		
		/// <summary>
		/// GB2312 一级汉字编码表 ("啊"-"座")
		/// </summary>
		private static readonly int[,] gb2312Codes= 
		{
			{-20319,-20317,-20304,-20295,-20292,-20283,-20265,-20257,-20242,-20230,-20051,-20036,-20032,-20026,-20002,-19990,-19986,-19982,-19976,-19805,-19784,-19775,-19774,-19763,-19756,-19751,-19746,-19741,-19739,-19728,-19725,-19715,-19540,-19531,-19525,-19515,-19500,-19484,-19479,-19467,-19289,-19288,-19281,4014,-19261,-19249,-19243,-19242,-19238,-19235,-19227,-19224,-19218,-19212,-19038,-19023,-19018,-19006,-19003,-18996,-18977,-18961,-18952,-18783,-18774,-18773,-18763,-18756,-18741,-18735,-18731,-18722,-18710,-18697,-18696,-18526,-18518,-18501,-18490,-18478,-18463,-18448,-18447,-18446,-18239,-18237,-18231,-18220,-18211,-18201,-18184,-18183,-18181,-18012,-17997,-17988,-17970,-17964,-17961,-17950,6057,-17927,-17922},
			{-20316,-20304,-20299,-20283,-20265,-20257,-20242,-20230,-20051,-20036,-20032,-20026,-20002,-19990,-19986,-19982,-19809,-19796,-19775,-19774,-19763,-19756,-19751,-19746,-19741,-19739,-19728,-19725,-19715,20022,-19540,-19531,-19525,-19515,-19500,-19484,-19479,-19467,-19289,-19288,-19281,-19275,-19270,-19263,-19261,-19249,-19243,-19242,-19238,-19235,-19227,-19224,-19212,-19038,-19023,-19018,-19006,-19003,-18996,-18977,-18961,-18952,-18783,-18774,-18773,-18763,-18756,-18741,-18735,-18731,-18722,-18710,-18697,-18696,-18526,-18518,-18501,-18490,-18478,-18463,-18448,-18447,-18446,-18239,-18237,-18231,-18220,-18211,-18201,-18184,-18183,-18181,-18012,-17997,-17988,-17970,-17964,-17961,-17950,-17947,-17931,-17928,-17922},
		};

		/// <summary>
		/// 汉字转拼音
		/// </summary>
		/// <param name="text">被转换的原字符串，支持汉字和拉丁最基本字母，例如 171 和 IP</param>
		/// <param name="length">参与转换的最大长度</param>
		/// <returns>如果成功，返回 转换后的字符串，如果不成功，返回 原字符串</returns>
		public static string GetSpell(string text, int length)
		{
			// Delegates to the nested helper. The result is null for a null or empty text, and a
			// length of 1 or less is treated as 10.
			return DeviceDataSpell.PinyinHelper.GetSpell(text, length);
		}

		/// <summary>
		/// 将单个汉字转换为新的对象
		/// </summary>
		/// <param name="str">准备转换的汉字</param>
		/// <param name="type">转换类型</param>
		/// <returns>返回转换成功后的拼音字符的集合</returns>
		private static string ConvertToSpell(string str,SpellType type)
		{
			// The encoding is looked up by a name held in a table string. The loop below reads its
			// output as single bytes below 129, and as two-byte pairs whose lead byte is 129 or
			// more.
			System.Text.Encoding gb = System.Text.Encoding.GetEncoding(WOJ.I(33327));
			byte[] array = gb.GetBytes(str);
			int i=0;
			int iInt;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			string S = string.Empty;

			// The index i moves by two for a pair and by one otherwise, so each byte is handled
			// once.
			while(i<array.Length)
			{
				if ( array[i] >= 129 )
				{//负数
					// A lead byte starts a pair only when the following byte is 64 or more;
					// otherwise the else branch handles it as a lone byte.
					if(array[i+1]>=64)
					{
						switch(array[i])
						{
							// Lead byte 163 maps the trail byte down by 0x80 to an ASCII
							// character, so 0xA3 0xC1 gives 0x41, 'A'. With the Original flag,
							// anything other than a letter or digit becomes empty.
							case 163:
							    S = ((char)(array[i+1]-0x80)).ToString();
							    if((type & SpellType.Original) == SpellType.Original)
							    {
                                    if((S[0]<'a'||S[0]>'z'))
                                    {
                                        if((S[0]<'A'||S[0]>'Z'))
                                        {
                                            if((S[0]<'0'||S[0]>'9'))
                                            {
                                                S=string.Empty;
                                            }
                                        }
                                    }
							    }
								break;
							// Lead bytes 162 and 166 throw. PinyinHelper.GetSpell catches this and
							// falls back to its own code table lookup for that character.
							case 162:
							case 166:
								throw new ArgumentException(WOJ.I(33340));
							default:
								// For other lead bytes, the pair selects an entry of gb2312Codes
								// by lead minus 129 and trail minus 64. One less than that entry
								// is then used as the index into spellIndex.
								iInt = gb2312Codes[(array[i] - 129),(array[i+1]-64)] - 1;
								// A derived index of zero gives a fixed table string under
								// FullSpell and nothing otherwise. Any other index gives the
								// uppercased spellIndex entry, cut to its first letter when
								// FirstLetter is set.
								if(iInt ==0)
								{
									if((type & SpellType.FullSpell) == SpellType.FullSpell)
									{
										S=WOJ.I(33357);
									}
									else
									{
										S=string.Empty;
									}
								}
								else
								{
									if((type & SpellType.FirstLetter) == SpellType.FirstLetter)
									{
										S = spellIndex[iInt].ToUpper().Substring(0,1);
									}
									else
									{
										S = spellIndex[iInt].ToUpper();
									}
								}
								break;
						}
						
						// Whatever S holds is appended for the pair, even an empty string, and
						// both bytes are consumed.
						buffer = buffer.Append(S);
						i += 2;
					}
					else
					{
						// A lead byte without a valid trail byte is kept as one uppercased
						// character when Original is set or the byte is an ASCII letter or digit;
						// otherwise it is dropped.
						if(((type & SpellType.Original) == SpellType.Original) || ((array[i] >= (byte)0x61 && array[i] <= (byte)0x7a) || (array[i] >= (byte)0x41 && array[i] <= (byte)0x5a) || (array[i]>=0x30 && array[i]<=0x39)))
						{
							buffer=buffer.Append(((char)array[i]).ToString().ToUpper());
						}
						i++;
					}
				}
				else
				{
					// Bytes below 129 follow the same rule. With Original set every byte is kept,
					// so 'a' (0x61) becomes "A" and '-' stays "-"; without it only letters and
					// digits remain, uppercased.
					if(((type & SpellType.Original) == SpellType.Original) || ((array[i] >= (byte)0x61 && array[i] <= (byte)0x7a) || (array[i] >= (byte)0x41 && array[i] <= (byte)0x5a) || (array[i]>=0x30 && array[i]<=0x39)))
					{
						buffer=buffer.Append(((char)array[i]).ToString().ToUpper());
					}
					i++;
				}
			}
			return buffer.ToString();
		}

		/// <summary>
		/// 拼音助手类（内置类）
		/// </summary>
		private class PinyinHelper
		{
			// signed int 数据
			static int[] codeTable = {-20319,-20317,-20304,-20295,-20292,
							  -20283,-20265,-20257,-20242,-20230,
							  -20051,-20036,-20032,-20026,-20002,-19990,
							  -19986,-19982,-19976,-19805,-19784,
							  -19775,-19774,-19763,-19756,-19751,
							  -19746,-19741,-19739,-19728,-19725,
							  -19715,-19540,-19531,-19525,-19515,
							  -19500,-19484,-19479,-19467,-19289,-19288,
							  -19281,4014,-19261,-19249,-19243,
							  -19242,-19238,-19235,-19227,-19224,
							  -19218,-19212,-19038,-19023,-19018,
							  -19006,-19003,-18996,-18977,-18961,
							  -18952,-18783,-18774,-18773,-18763,
							  -18756,-18741,-18735,-18731,-18722,
							  -18710,-18697,-18696,-18526,-18518,-18501,
							  -18490,-18478,-18463,-18448,-18447,
							  -18446,-18239,-18237,-18231,-18220,-18211,
							  -18201,-18184,-18183,-18181,-18012,
							  -17997,-17988,-17970,-17964,-17961,
							  -17950,	6057,/*z*/ -17927,-17922};

			/// <summary>
			/// Holds 40 entries against 103 in codeTable. GetSpell uses an entry only when the
			/// matched codeTable index is below 40, and otherwise keeps the original character.
			/// </summary>
			static string[] spellTable ={	WOJ.I(36214),WOJ.I(36218),WOJ.I(36223),WOJ.I(36230),WOJ.I(36236),WOJ.I(36244),WOJ.I(36248),
						WOJ.I(36252),WOJ.I(36257),WOJ.I(36262),WOJ.I(36267),WOJ.I(36273),WOJ.I(36278),WOJ.I(36280),WOJ.I(36286),WOJ.I(36292),
						WOJ.I(36297),WOJ.I(36302),WOJ.I(36306),WOJ.I(36312),WOJ.I(36317),WOJ.I(36322),WOJ.I(36327),WOJ.I(36334),WOJ.I(36339),
						WOJ.I(36343),WOJ.I(36352),WOJ.I(36358),WOJ.I(36364),WOJ.I(36371),WOJ.I(36377),WOJ.I(36384),WOJ.I(36389),WOJ.I(36393),
				   		WOJ.I(36399),WOJ.I(36403),WOJ.I(36408),WOJ.I(36413),WOJ.I(36419),WOJ.I(36426) };

			public PinyinHelper()
			{}

			/// <summary>
			/// 根据汉字返回拼音字符串
			/// </summary>
			/// <param name="text">要转换的字符串</param>
			/// <returns>转换为拼音的字符串</returns>
			public static string GetSpell(string text)
			{
				// Overload that applies a maximum length of 10.
				return PinyinHelper.GetSpell(text,10);
			}

			/// <summary>
			/// 根据汉字返回拼音字符串
			/// </summary>
			/// <param name="text">要转换的字符串</param>
			/// <param name="length">要长度的字符串</param>
			/// <returns>转换为拼音的字符串</returns>
			public static string GetSpell(string text,int length)
			{
				char sqs = '"';
				// Null or empty input returns null rather than the input, so callers must handle a
				// null result.
				if(string.IsNullOrEmpty(text))
				{
					return null;
				}

				// Any length of 1 or less, including zero and negative values, becomes 10.
				if(length <=1)
				{
					// 文字长度设置
					// 一般用户姓名的长度为2-3，设为10似乎够用了。
					length =10;
				}

				// Trimming comes first. Fixed substrings are then replaced with another table
				// string or removed, in this order. A later replacement can act on text produced
				// by an earlier one, so reordering the calls can change the output.
				text = text
					.Trim()
					.Replace(WOJ.I(33357),WOJ.I(36364)) 
					.Replace(WOJ.I(8490),WOJ.I(36364))
					.Replace(WOJ.I(8202),WOJ.I(36364))
					.Replace(WOJ.I(36367),string.Empty) 
					.Replace(WOJ.I(36370),string.Empty) 
					.Replace(WOJ.I(36373),string.Empty)
					.Replace(WOJ.I(36376),string.Empty)
					.Replace(WOJ.I(33357),string.Empty)
					.Replace(WOJ.I(36379),string.Empty)
					.Replace(WOJ.I(36382),WOJ.I(20965))
					.Replace(WOJ.I(36385),WOJ.I(36364))
					.Replace(WOJ.I(36388),WOJ.I(36364))
					.Replace(WOJ.I(36391),WOJ.I(36364));
				// The double quote held in sqs is removed here, along with further table strings.
				text=text.Replace(WOJ.I(36394),WOJ.I(36397)).
					Replace(sqs.ToString(),string.Empty)
					.Replace(sqs.ToString(),string.Empty)
					.Replace(WOJ.I(36400),WOJ.I(36364))
					.Replace(WOJ.I(36403),WOJ.I(36364))
					.Replace(WOJ.I(36406),string.Empty)
					.Replace(WOJ.I(36409),string.Empty)
					.Replace(WOJ.I(36412),string.Empty)
					.Replace(WOJ.I(36415),string.Empty);
				text= text.Replace(WOJ.I(36418),string.Empty)
					.Replace(WOJ.I(36421),string.Empty)
					.Replace(WOJ.I(36424),string.Empty)
					.Replace(WOJ.I(36427),WOJ.I(36364))
					.Replace(WOJ.I(36430),string.Empty)
					.Replace(WOJ.I(36433),WOJ.I(36364))
					.Replace(WOJ.I(36436),WOJ.I(36364))
					.Replace(WOJ.I(36439),string.Empty);

				// Truncation happens after the replacements, so length counts characters of the
				// cleaned text. With length 3, a cleaned "ABCDE" becomes "ABC".
				if(text.Length > length)
				{
					text = text.Substring(0,length);
				}

				System.Text.RegularExpressions.Regex r;
				// The first pattern is matched ignoring case. When its first group equals the
				// whole text, again ignoring case, the truncated text is returned without
				// conversion.
				r  = new System.Text.RegularExpressions.Regex(WOJ.I(36442),System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			
				if(r.IsMatch(text))	
				{
					if(text.Equals(r.Match(text).Groups[1].Value,StringComparison.OrdinalIgnoreCase))
					{
                        return text;
					}
				}

				// The second pattern is applied to each character alone and decides which
				// characters go through conversion; the rest are appended unchanged.
				r = new System.Text.RegularExpressions.Regex(WOJ.I(36477));

				byte[] array = new byte[2];
				string strRet = string.Empty;
				int chrCode=0;
				int chrAsc1 = 0;

				char[] list = text.ToCharArray();
				for(int j=0;j<list.Length;j++)
				{
					if(r.IsMatch(list[j].ToString()))
					{
						try
						{
							// Only the Original flag is passed. ConvertToSpell therefore keeps
							// letters and digits and uses its table path for other pairs.
							strRet = strRet + DeviceDataSpell.ConvertToSpell(list[j].ToString(),SpellType.Original);
						}
						catch
						{
							// On any exception from ConvertToSpell, the character is re-encoded
							// with Encoding.Default. The two lines below read two bytes from it.
							array = System.Text.Encoding.Default.GetBytes(list[j].ToString());

							chrAsc1 = (array[0]);
							// The two bytes form a signed code. For example, 0xB0 0xA1 gives
							// 176*256+161-65536 = -20319, which equals codeTable[0].
							chrCode = (chrAsc1*256)+(array[1])-65536;
							// Codes from 1 to 159 keep the character as it is, and the code -9254
							// maps to a fixed table string.
							if(chrCode>0 && chrCode <160)
							{
								strRet = strRet + list[j].ToString();
							}
							else if(chrCode==-9254)
							{
								strRet = strRet + WOJ.I(36492);
							}
							else
							{
								// The scan runs from the last codeTable entry downward and stops
								// at the first entry not greater than the code. For -20319 that is
								// index 0, so spellTable[0] is appended. If no entry qualifies,
								// nothing is appended for the character.
								for(int k = PinyinHelper.codeTable.Length-1;k>=0;k--)
								{
									if(PinyinHelper.codeTable[k] <= chrCode) 
									{
										strRet = strRet + (k < PinyinHelper.spellTable.Length ? PinyinHelper.spellTable[k] : list[j].ToString());
										break;
									}
								}
							}
						}
					}
					else
					{
						strRet = strRet + list[j].ToString();
					}
				}
				
				// Pieces are appended in input order, one per character or pair handled above.
				return strRet;
			}


		}


		/// <summary>
		/// 二进制枚举
		/// </summary>
		[Flags]
		enum SpellType : int
		{
			/// <summary>
			/// 大写首字母
			/// </summary>
			FirstLetter = 1,				

			/// <summary>
			/// 全拼
			/// </summary>
			FullSpell = 2,				

			/// <summary>
			/// 原样
			/// </summary>
			Original = 4
		}
	}  
}
