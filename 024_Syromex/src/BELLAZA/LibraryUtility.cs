/*
 * Converts between binary field encodings and .NET values: four-character codes, hex strings,
 * random 64-bit ids and timestamps counted from several epochs. Four-character codes read from a
 * byte array or a BinaryReader go through the shared static cache, which starts with fixed entries
 * and gains one for each unseen code. The write methods turn a string back into an int through
 * iTunesLibrary_FourCharCodeToInt32 and hand it to the target. The timestamp readers pick an epoch
 * by size: values above 1,000,000,000 count from 1970, and smaller ones from 2001-01-01 08:00. A
 * separate pair uses 1904. Each epoch conversion treats zero and DateTime.MinValue as the same
 * empty value.
 */
using System;
using System.Collections.Generic;
using A;
using System.Globalization;
using System.IO;

namespace BELLAZA
{
public static partial class LibraryUtility {

		/// <summary>
		/// Shared, mutable map from a code's int value to its text; both reading overloads below
		/// add every code they have not seen, so the map grows for the life of the process and all
		/// callers see the additions.
		/// </summary>
		public static Dictionary<int, string> iTunesLibrary_FourCharCodeCache = new Dictionary<int, string>()
		{
			{ 1751410285, NJH.I( 1742 ) },
			{ -1719976027, NJH.I( 3154 ) },
			{ 1751413613, NJH.I( 1688 ) },
			{ 1751607405, NJH.I( 1751 ) },
			{ 1752131693, NJH.I( 92 ) },
			{ 1, NJH.I( 3163 ) },
			{ 65543, NJH.I( 3172 ) },
			{ 1140865536, NJH.I( 3179 ) },
			{ 1010792557, NJH.I( 3188 ) },
			{ 1751215213, NJH.I( 1760 ) },
			{ 1751214445, NJH.I( 1724 ) },
			{ 3, NJH.I( 3197 ) },
			{ 0, NJH.I( 3206 ) },
			{ 1751739501, NJH.I( 1769 ) },
			{ 1751738733, NJH.I( 1733 ) },
			{ 1752460397, NJH.I( 1778 ) },
			{ 1752459629, NJH.I( 1715 ) },
			{ 825308723, NJH.I( 3215 ) },
			{ 380, NJH.I( 3224 ) },
			{ 2, NJH.I( 3233 ) },
			{ 1752462448, NJH.I( 3242 ) },
			{ 320, NJH.I( 3251 ) },
			{ 842543672, NJH.I( 3260 ) },
			{ 480, NJH.I( 3269 ) },
			{ 378, NJH.I( 3278 ) },
			{ 720, NJH.I( 3287 ) },
			{ 352, NJH.I( 3296 ) },
			{ 825506099, NJH.I( 3305 ) },
			{ 842413110, NJH.I( 3314 ) },
			{ 841958223, NJH.I( 3323 ) },
			{ 230, NJH.I( 3332 ) },
			{ 842019888, NJH.I( 3341 ) },
			{ 825181007, NJH.I( 3350 ) },
			{ 875837748, NJH.I( 3359 ) },
			{ 875837747, NJH.I( 3368 ) },
			{ 176, NJH.I( 3332 ) },
			{ 272, NJH.I( 3377 ) },
			{ 270, NJH.I( 3386 ) },
			{ 842019889, NJH.I( 3395 ) },
			{ 360, NJH.I( 3404 ) },
			{ 478, NJH.I( 3269 ) },
			{ 476, NJH.I( 3269 ) },
			{ 460, NJH.I( 3269 ) },
			{ 640, NJH.I( 3287 ) },
			{ 540, NJH.I( 3413 ) },
			{ 464, NJH.I( 3269 ) },
			{ 432, NJH.I( 3269 ) },
			{ 1752263789, NJH.I( 3422 ) },
			{ 1752198253, NJH.I( 1787 ) },
			{ 1752197485, NJH.I( 1706 ) },
			{ 1752200301, NJH.I( 1697 ) },
			{ 16842755, NJH.I( 3431 ) },
			{ 1397519220, NJH.I( 3440 ) },
			{ 16843011, NJH.I( 3449 ) },
			{ 16, NJH.I( 3458 ) },
			{ 259, NJH.I( 3467 ) },
			{ 1718185061, NJH.I( 3476 ) },
			{ 1752329325, NJH.I( 1796 ) },
			{ 1752330349, NJH.I( 1805 ) }
		};

		public static string iTunesLibrary_FormatUniversalDateTime( DateTime dateTime )
		{
			string result;
			// DateTime.MinValue marks an empty date and yields an empty string instead of a
			// formatted year-one value.
			if ( dateTime != DateTime.MinValue )
			{
				// ToUniversalTime treats an Unspecified kind as local time and leaves a Utc kind
				// unchanged, so the Kind decides whether an offset is applied.
				DateTime universalTime = dateTime.ToUniversalTime();
				result = universalTime.ToString( NJH.I( 2816 ), CultureInfo.InvariantCulture );
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		public static ulong iTunesLibrary_CreatePersistentId()
		{
			Guid guid = Guid.NewGuid();
			// The seed is a fresh Guid's hash rather than the clock; each pass adds a value from 0
			// to 255 and then shifts the total up one byte.
			Random random = new Random( guid.GetHashCode() );
			ulong result = 0uL;
			for ( int i = 0; i < 8; i++ )
			{
				result += ( ulong )( random.Next( int.MaxValue ) % 256 );
				result <<= 8;
			}
			return result;
		}

		public static uint iTunesLibrary_FourCharCodeToUInt32( char first, char second, char third, char fourth )
		{
			// The first char lands in the low byte: 'a','b','c','d' gives 0x64636261.
			// Convert.ToUInt32 keeps a char's full 16 bits, so a char above 255 spills into the
			// next byte.
			uint result = Convert.ToUInt32( first ) | Convert.ToUInt32( second ) << 8 | Convert.ToUInt32( third ) << 16 | Convert.ToUInt32( fourth ) << 24;
			return result;
		}

		public static uint iTunesLibrary_FourCharCodeToUInt32( string fccString )
		{
			uint result;
			// Null, empty and any length other than 3 or 4 give 0; a three-char code is padded
			// with a trailing space.
			if ( string.IsNullOrEmpty( fccString ) )
			{
				result = 0u;
			}
			else
			{
				if ( fccString.Length == 4 )
				{
					result = iTunesLibrary_FourCharCodeToUInt32( fccString[ 0 ], fccString[ 1 ], fccString[ 2 ], fccString[ 3 ] );
				}
				else
				{
					if ( fccString.Length == 3 )
					{
						result = iTunesLibrary_FourCharCodeToUInt32( fccString[ 0 ], fccString[ 1 ], fccString[ 2 ], ' ' );
					}
					else
					{
						result = 0u;
					}
				}
			}
			return result;
		}

		public static bool iTunesLibrary_ByteArray_Compare( byte[] array1, byte[] array2 )
		{
			bool result;
			// Two null arrays compare unequal, as does null against any array.
			if ( array1 == null || array2 == null )
			{
				result = false;
			}
			else
			{
				if ( array1.Length != array2.Length )
				{
					result = false;
				}
				else
				{
					int i = 0;
					while ( i < array1.Length )
					{
						if ( array1[ i ] != array2[ i ] )
						{
							result = false;
							return result;
						}
						i++;
					}
					result = true;
				}
			}
			return result;
		}

 		public static bool iTunesLibrary_CheckIsGreaterThenExpectVersion( string sourceVersion, int expectVersion )
		{
			bool result;
			try
			{
				// Only the text before the first dot is parsed: "12.4.1" gives 12, which passes an
				// expectVersion of 12.
				int num = sourceVersion.IndexOf( '.' );
				if ( num < 0 )
				{
					num = sourceVersion.Length;
				}
				result = int.Parse( sourceVersion.Substring( 0, num ) ) >= expectVersion;
			}
			catch ( FormatException ex )
			{
				result = false;
			}
			return result;
		}

		public static string iTunesLibrary_FourCharCodeToString( int fcc )
		{
			// The high byte becomes the first char, so 0x61626364 gives "abcd"; each char stays
			// within 0–255.
			char[] value = new char[]
			{
				( char )( ( fcc >> 24 ) & 255 ),
				( char )( ( fcc >> 16 ) & 255 ),
				( char )( ( fcc >> 8 ) & 255 ),
				( char )( ( fcc >> 0 ) & 255 )
			};
			return new string( value );
		}

		public static string iTunesLibrary_FourCharCodeToString( byte[] data, int offset, StreamOffsetTypeEnum offsetType )
		{
			// The int that CHH.ef returns for data, offset and offsetType is the cache key; an
			// unseen key is decoded as ASCII from iTunesLibrary_Int32ToBytes and then stored.
			int key = CHH.ef( data, offset, offsetType );
			string result;
			if ( iTunesLibrary_FourCharCodeCache.ContainsKey( key ) )
			{
				result = iTunesLibrary_FourCharCodeCache[ key ];
			}
			else
			{
				string text = System.Text.Encoding.ASCII.GetString( iTunesLibrary_Int32ToBytes( key ) );
				iTunesLibrary_FourCharCodeCache.Add( key, text );
				result = text;
			}
			return result;
		}

		public static void iTunesLibrary_WriteFourCharCodeToByte( byte[] data, int offset, string fccString, StreamOffsetTypeEnum offsetType )
		{
			// Encoding.ASCII turns non-ASCII chars into '?' before the bytes are converted from
			// index 0.
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes( fccString );
			int value = iTunesLibrary_FourCharCodeToInt32( bytes, 0 );
			DHH.I( data, offset, value, offsetType );
		}

		public static string iTunesLibrary_ReadFourCharCodeIntToString( BinaryReader reader )
		{
			// BinaryReader.ReadInt32 reads little-endian; the cache and decoding path then matches
			// the byte-array overload.
			int key = reader.ReadInt32();
			string result;
			if ( iTunesLibrary_FourCharCodeCache.ContainsKey( key ) )
			{
				result = iTunesLibrary_FourCharCodeCache[ key ];
			}
			else
			{
				string text = System.Text.Encoding.ASCII.GetString( iTunesLibrary_Int32ToBytes( key ) );
				iTunesLibrary_FourCharCodeCache.Add( key, text );
				result = text;
			}
			return result;
		}

		public static void iTunesLibrary_WriteStringToFourCharCodeInt( BinaryWriter writer, string fourCharCode )
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes( fourCharCode );
			int value = iTunesLibrary_FourCharCodeToInt32( bytes, 0 );
			writer.Write( value );
		}

		public static string iTunesLibrary_FourCharCodeToString( uint fcc )
		{
			char[] value = new char[]
			{
				( char )( ( ( ulong )fcc >> 24 ) & 255uL ),
				( char )( ( ( ulong )fcc >> 16 ) & 255uL ),
				( char )( ( ( ulong )fcc >> 8 ) & 255uL ),
				( char )( ( ( ulong )fcc >> 0 ) & 255uL )
			};
			return new string( value );
		}

		public static string iTunesLibrary_ConvertByteArrayToHexString( byte[] bytes, int offset, int count )
		{
			if ( bytes == null )
			{
				throw new ArgumentNullException( "bytes" );
			}
			int num = ( int )bytes.Length;
			// An offset equal to the length is accepted only when it is 0, so an empty array with
			// count 0 reaches the empty result.
			if ( offset < 0 || ( offset >= num && offset > 0 ) )
			{
				throw new ArgumentOutOfRangeException( "offset", "Offset must refer to a location within the array." );
			}
			int num2 = count;
			if ( num2 < 0 )
			{
				throw new ArgumentOutOfRangeException( "count", "Count cannot be negative." );
			}
			// Written as offset > length - count so that adding offset and count cannot overflow.
			if ( offset > num - num2 )
			{
				throw new ArgumentException( "Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection." );
			}
			if ( num2 == 0 )
			{
				return string.Empty;
			}
			if ( num2 > 715827882 )
			{
				throw new ArgumentOutOfRangeException( "count", "Count is too large." );
			}
			int num3 = num2 * 2;
			char[] array = new char[ num3 ];
			int i = 0;
			int num4 = offset;
			i = 0;
			// Each byte yields its high nibble and then its low nibble in uppercase: 0x1F becomes
			// "1F" and 0xA0 becomes "A0".
			while ( i < num3 )
			{
				byte b = bytes[ num4++ ];
				array[ i ] = iTunesLibrary_ConvertHexDigit( ( int )b >> 4 );
				array[ i + 1 ] = iTunesLibrary_ConvertHexDigit( ( int )b & 15 );
				i += 2;
			}
			return new string( array, 0, ( int )array.Length );
		}

		private static char iTunesLibrary_ConvertHexDigit( int val )
		{
			if ( val < 10 )
			{
				return ( char )( val + 48 );
			}
			return ( char )( val - 10 + 65 );
		}

		public static byte[] iTunesLibrary_ConvertHexStringToByteArray( string hexString )
		{
			// Dashes are dropped first, so "0A-FF" becomes "0AFF" and yields {0x0A, 0xFF}.
			hexString = hexString.Replace( "-", string.Empty );
			if ( hexString.Length % 2 != 0 )
			{
				// The appended '-' makes the last pair fail in Convert.ToByte, so odd-length input
				// ends in a FormatException.
				hexString += "-";
			}
			byte[] array = new byte[ hexString.Length / 2 ];
			for ( int i = 0; i < ( int )array.Length; i++ )
			{
				array[ i ] = Convert.ToByte( hexString.Substring( i * 2, 2 ), 16 );
			}
			return array;
		}

		public static string iTunesLibrary_GetUInt8Row( byte db )
		{
			// "G4" prints a byte as plain decimal: 7 gives "7" and 255 gives "255".
			return db.ToString( "G4" );
		}

		public static DateTime iTunesLibrary_GetDateTimeFromMacDateTime( long macTime )
		{
			DateTime result;
			// 1,500,000,000 is read as seconds since 1970; smaller values, zero included, go to
			// the 2001-01-01 08:00 epoch.
			if ( macTime > 1000000000L )
			{
				result = iTunesLibrary_GetDateTimeFromMacDateTime2( macTime );
			}
			else
			{
				result = iTunesLibrary_GetDateTimeFromWindowsDateTime( macTime );
			}
			return result;
		}

		public static DateTime iTunesLibrary_GetDateTimeFromMacDateTime( long macTime, DateTimeKind dateTimeKind )
		{
			if ( macTime == 0L )
			{
				return DateTime.MinValue;
			}
			// Counts from 1904-01-01 with the requested Kind; AddSeconds is repeated after the
			// empty catch, so an out-of-range macTime still throws.
			DateTime d = new DateTime( 1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, dateTimeKind );
			try
			{
				return d.AddSeconds( ( double )macTime );
			}
			catch ( Exception ex )
			{
			}
			return d.AddSeconds( ( double )macTime );
		}

		public static long iTunesLibrary_GetMacDateTimeFromDateTime( DateTime dateTime )
		{
			if ( dateTime == DateTime.MinValue )
			{
				return 0L;
			}
			// DateTime.Subtract ignores Kind; the cast to long drops fractional seconds toward
			// zero.
			DateTime dateTime2 = new DateTime( 1904, 1, 1, 0, 0, 0, CultureInfo.InvariantCulture.Calendar );
			try
			{
				TimeSpan timeSpan = dateTime.Subtract( dateTime2 );
				return ( long )timeSpan.TotalSeconds;
			}
			catch ( Exception ex )
			{
			}
			return ( long )dateTime.Subtract( dateTime2 ).TotalSeconds;
		}

		public static DateTime iTunesLibrary_GetDateTimeFromMacDateTime2( long macTime )
		{
			if ( macTime == 0L )
			{
				return DateTime.MinValue;
			}
			DateTime dateTime = new DateTime( 1970, 1, 1, 0, 0, 0, CultureInfo.InvariantCulture.Calendar );
			DateTime result;
			try
			{
				result = dateTime.AddSeconds( ( double )macTime );
			}
			catch
			{
				throw;
			}
			return result;
		}

		public static long iTunesLibrary_GetMacDateTimeFromUtcDateTime( DateTime dateTime )
		{
			if ( dateTime == DateTime.MinValue )
			{
				return 0L;
			}
			DateTime dateTime2 = new DateTime( 1970, 1, 1, 0, 0, 0, CultureInfo.InvariantCulture.Calendar );
			long result;
			try
			{
				TimeSpan timeSpan = dateTime.Subtract( dateTime2 );
				result = ( long )timeSpan.TotalSeconds;
			}
			catch
			{
				throw;
			}
			return result;
		}

		public static DateTime iTunesLibrary_GetDateTimeFromWindowsDateTime( long windowsTime )
		{
			DateTime result;
			try
			{
				if ( windowsTime == 0L )
				{
					result = DateTime.MinValue;
				}
				else
				{
					// An input above 1,000,000,000 is first reduced by that amount, so
					// 1,000,003,600 and 3,600 both give 2001-01-01 09:00.
					DateTime dateTime = new DateTime( 2001, 1, 1, 8, 0, 0, CultureInfo.InvariantCulture.Calendar );
					if ( windowsTime > 1000000000L )
					{
						windowsTime -= 1000000000L;
					}
					result = dateTime.AddSeconds( ( double )windowsTime );
				}
			}
			catch
			{
				throw;
			}
			return result;
		}

		public static long iTunesLibrary_GetWindowsDateTimeFromDateTime( DateTime dateTime )
		{
			long result;
			try
			{
				if ( dateTime == DateTime.MinValue )
				{
					result = 0L;
				}
				else
				{
					DateTime dateTime2 = new DateTime( 2001, 1, 1, 8, 0, 0, CultureInfo.InvariantCulture.Calendar );
					// Inverse without that reduction: 2001-01-01 09:00 returns 3600.
					result = ( long )dateTime.Subtract( dateTime2 ).TotalSeconds;
				}
			}
			catch
			{
				throw;
			}
			return result;
		}


}
}
