/*
 * Collects static helpers that convert between DateTime and several integer timestamp formats,
 * build and recognise device display names, generate random strings and numbers, read and write
 * files, compare and increment 16-byte counters, and pull typed values out of DataRow cells.
 * SQLiteDatabase opens, queries and closes SQLite files by path, GZipExtractor inflates a gzip
 * stream into a file, and DeviceRecord is a fixed-size marshalling layout. Most methods catch
 * exceptions, write them through DebugLog and return a sentinel such as false, null, 0, MinValue
 * or an empty string instead of throwing, so callers must check results. IncrementNonce writes
 * into the array it is given.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace PelmeVia
{
	/// <summary>
	/// Each timestamp conversion here treats 0 and DateTime.MinValue as "no value" in both
	/// directions, so an empty value survives a round trip.
	/// </summary>
	public static class DeviceUtilities
	{
		/// <summary>
		/// Character pool for RandomHexString, which picks indices 0 to 24, so the array must hold
		/// at least 25 entries.
		/// </summary>
		private static char[] HexDigits;

		/// <summary>
		/// Both registry paths are opened under HKEY_LOCAL_MACHINE by IsAppleSoftwareInstalled,
		/// which needs both of them to exist.
		/// </summary>
		private const string RegisteredAppsKey = "SOFTWARE\\Apple Computer, Inc.\\iPod\\RegisteredApps\\4";

		private const string MobileDeviceSupportKey = "SOFTWARE\\Apple Inc.\\Apple Mobile Device Support\\Shared";

		/// <summary>
		/// Reference instant that UnixMillisecondsToDateTime adds to and DateTimeToUnixMilliseconds
		/// subtracts from.
		/// </summary>
		private static readonly DateTime UnixEpoch;

		/// <summary>
		/// Index passed to GetSystemMetrics; the call returns nonzero when user32 supports
		/// double-byte character sets, and BuildDisplayName uses that to swap name order.
		/// </summary>
		private const int SM_DBCSENABLED = 42;

		[DllImport("user32.dll", EntryPoint = "GetSystemMetrics", ExactSpelling = true, CharSet = CharSet.Auto)]
		private static extern int GetSystemMetrics(int index);

		/// <summary>
		/// Chooses the epoch by magnitude: values above 1,000,000,000 are read as Unix seconds, and
		/// anything else as seconds after the 2001 origin. For example 1,500,000,000 goes to
		/// UnixTimestampToDateTime, while 500,000,000 goes to AppleTimestampToDateTime; 0 yields
		/// DateTime.MinValue either way.
		/// </summary>
		public static DateTime FromTimestamp(long value)
		{
			if (value > 1000000000L)
			{
				return UnixTimestampToDateTime(value);
			}
			return AppleTimestampToDateTime(value);
		}

		/// <summary>
		/// Detects names built by the non-empty-name branch of BuildDisplayName, the only format
		/// that inserts the "/) - " marker; null or empty input returns false.
		/// </summary>
		public static bool IsFormattedDeviceName(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (value.Contains("/) - "))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds value milliseconds to UnixEpoch and converts the sum to local time; 0 maps to
		/// DateTime.MinValue, mirroring DateTimeToUnixMilliseconds.
		/// </summary>
		public static DateTime UnixMillisecondsToDateTime(long value)
		{
			if (value == 0)
			{
				return DateTime.MinValue;
			}
			DateTime result;
			if (value != 0)
			{
				try
				{
					DateTime dateTime = UnixEpoch;
					DateTime shifted = dateTime.AddMilliseconds((double)value);
					result = shifted.ToLocalTime();
				}
				catch (ArgumentOutOfRangeException)
				{
					DateTime dateTime2 = UnixEpoch;
					result = dateTime2.AddMilliseconds((double)value).ToLocalTime();
				}
			}
			else
			{
				return DateTime.MinValue;
			}
			return result;
		}

		/// <summary>
		/// Converts to UTC first, so Local and Utc inputs for the same instant give the same count,
		/// then truncates fractional milliseconds toward zero. ToUniversalTime treats an
		/// Unspecified Kind as local; MinValue returns 0.
		/// </summary>
		public static long DateTimeToUnixMilliseconds(DateTime value)
		{
			if (value == DateTime.MinValue)
			{
				return 0L;
			}
			if (value != DateTime.MinValue)
			{
				DateTime dateTime = UnixEpoch;
				return (long)value.ToUniversalTime().Subtract(dateTime).TotalMilliseconds;
			}
			return 0L;
		}

		/// <summary>
		/// Same as MacTimestampToDateTime but counts from 08:00 instead of midnight at the 1904
		/// origin, so every result is eight hours later; 3600 gives 09:00 on that first day. The
		/// result is marked Local, and out-of-range values are logged and return MinValue.
		/// </summary>
		public static DateTime MacTimestampToDateTimeShifted(long value)
		{
			if (value == 0)
			{
				return DateTime.MinValue;
			}
			DateTime initialValue = new DateTime(1904, 1, 1, 8, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local);
			try
			{
				return initialValue.AddSeconds((double)value);
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting UNIX timestamp to DateTime - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Seconds since midnight at the 1904 origin, with the result marked Local rather than UTC;
		/// DateTimeToMacTimestamp is its inverse for whole seconds.
		/// </summary>
		public static DateTime MacTimestampToDateTime(long value)
		{
			if (value == 0)
			{
				return DateTime.MinValue;
			}
			DateTime initialValue = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local);
			try
			{
				return initialValue.AddSeconds((double)value);
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting UNIX timestamp to DateTime - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// DateTime.Subtract ignores Kind, so a Utc input is measured as wall-clock time against
		/// the local 1904 origin; fractional seconds are truncated toward zero.
		/// </summary>
		public static long DateTimeToMacTimestamp(DateTime value)
		{
			if (value == DateTime.MinValue)
			{
				return 0L;
			}
			DateTime dateTime = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local);
			try
			{
				TimeSpan timeSpan = value.Subtract(dateTime);
				return (long)timeSpan.TotalSeconds;
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting from DateTime to UNIX timestamp - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				return 0L;
			}
		}

		/// <summary>
		/// Adds seconds to a UTC 1970 origin and returns a Utc-kind value without converting to
		/// local time. Negative values give earlier dates, and results beyond the DateTime range
		/// are logged and return MinValue.
		/// </summary>
		public static DateTime UnixTimestampToDateTime(long value)
		{
			if (value == 0)
			{
				return DateTime.MinValue;
			}
			DateTime initialValue = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
			try
			{
				return initialValue.AddSeconds((double)value);
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting UNIX timestamp to DateTime - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Subtract compares raw ticks and ignores Kind, so a Local input differs from the true
		/// count by the machine's UTC offset; a Utc value 60 seconds past the origin returns 60.
		/// </summary>
		public static long DateTimeToUnixTimestamp(DateTime value)
		{
			if (value == DateTime.MinValue)
			{
				return 0L;
			}
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
			try
			{
				TimeSpan timeSpan = value.Subtract(dateTime);
				return (long)timeSpan.TotalSeconds;
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting from DateTime to UNIX timestamp - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				return 0L;
			}
		}

		/// <summary>
		/// Seconds after a UTC 2001 origin. Values above 1,000,000,000 first lose 1,000,000,000, so
		/// 1,000,000,500 and 500 both map to 500 seconds after the origin. FromTimestamp never
		/// reaches that branch because it routes such values to the Unix conversion.
		/// </summary>
		public static DateTime AppleTimestampToDateTime(long value)
		{
			if (value == 0)
			{
				return DateTime.MinValue;
			}
			try
			{
				DateTime initialValue = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
				if (value > 1000000000L)
				{
					value -= 1000000000L;
				}
				return initialValue.AddSeconds((double)value);
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting APPLE timestamp to DateTime - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Inverse of AppleTimestampToDateTime for values up to 1,000,000,000 seconds; like the
		/// other inverses it ignores Kind when subtracting and truncates fractions.
		/// </summary>
		public static long DateTimeToAppleTimestamp(DateTime value)
		{
			long result;
			try
			{
				if (value == DateTime.MinValue)
				{
					result = 0L;
					return result;
				}
				DateTime dateTime = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
				result = (long)value.Subtract(dateTime).TotalSeconds;
			}
			catch (Exception ex)
			{
				DebugLog.Write(string.Format("Error converting from DateTime to APPLE timestamp - Trace: {0} Value: {1}", ex.StackTrace, value), LogLevel.Error);
				result = 0L;
			}
			return result;
		}

		/// <summary>
		/// With a non-empty name the result is first, the "/) - " marker, name, " - " and second,
		/// which IsFormattedDeviceName later recognises. Without a name a parenthesised pair is
		/// built, and the order of first and second is swapped when the system reports double-byte
		/// support. For example first "A" and second "B" give "(A and B's ...)" normally and "(B
		/// and A's ...)" on such systems.
		/// </summary>
		public static string BuildDisplayName(string name, string first, string second)
		{
			if (!string.IsNullOrEmpty(name))
			{
				return string.Format("{0}/) - {1} - {2}", first, name, second).Trim();
			}
			if (GetSystemMetrics(SM_DBCSENABLED) != 0)
			{
				return string.Format("({0} and {1}'s iPhone)", second, first).Trim();
			}
			return string.Format("({0} and {1}'s iPhone)", first, second).Trim();
		}

		/// <summary>
		/// Builds four characters from HexDigits indices 0 to 24, because Random.Next excludes its
		/// upper bound. Insert at position i equals an append, since the builder already holds i
		/// characters. Seeding from a fresh Guid hash keeps calls made in the same clock tick from
		/// sharing a sequence.
		/// </summary>
		public static string RandomHexString()
		{
			StringBuilder stringBuilder = new StringBuilder(4);
			Random random = new Random(Guid.NewGuid().GetHashCode());
			for (int i = 0; i < 4; i++)
			{
				int index = random.Next(0, 25);
				stringBuilder.Insert(i, (char)HexDigits.GetValue(index));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Each pass adds a byte from 0 to 255 and then shifts left by 8. After eight passes the
		/// first byte drawn has been shifted out, the lowest byte is always zero, and a set top bit
		/// gives a negative result.
		/// </summary>
		public static long RandomInt64()
		{
			Guid guid = Guid.NewGuid();
			Random random = new Random(guid.GetHashCode());
			long num = 0L;
			for (int i = 0; i < 8; i++)
			{
				num += random.Next(int.MaxValue) % 256;
				num <<= 8;
			}
			return num;
		}

		/// <summary>
		/// Same scheme as RandomInt64 on 32 bits: three random bytes end in the upper 24 bits, the
		/// low byte is zero, and the result can be negative.
		/// </summary>
		public static int RandomInt32()
		{
			Guid guid = Guid.NewGuid();
			Random random = new Random(guid.GetHashCode());
			int num = 0;
			for (int i = 0; i < 4; i++)
			{
				num += random.Next(int.MaxValue) % 256;
				num <<= 8;
			}
			return num;
		}

		/// <summary>
		/// Draws a value from 0 to 98. Values of 10 or more take the NumberPrefixes.TwoDigit prefix
		/// and 0 to 9 take the OneDigit prefix, so the prefix tracks how many digits follow.
		/// </summary>
		public static string RandomNumberString()
		{
			string result;
			int num = new Random(Guid.NewGuid().GetHashCode()).Next(0, 99);
			if (num >= 10)
			{
				result = NumberPrefixes.TwoDigit() + num.ToString();
			}
			else
			{
				result = NumberPrefixes.OneDigit() + num.ToString();
			}
			return result;
		}

		/// <summary>
		/// Reduces the draw modulo the argument before choosing the prefix, so results lie in 0 to
		/// modulo-1, capped at 98; a draw of 45 with modulo 7 becomes 3 and takes the one-digit
		/// prefix. A modulo of 0 throws DivideByZeroException, which is not caught.
		/// </summary>
		public static string RandomNumberString(int modulo)
		{
			string result;
			int num = new Random(Guid.NewGuid().GetHashCode()).Next(0, 99);
			num %= modulo;
			if (num < 10)
			{
				result = NumberPrefixes.OneDigit() + num.ToString();
			}
			else
			{
				result = NumberPrefixes.TwoDigit() + num.ToString();
			}
			return result;
		}

		/// <summary>
		/// Replaces each character listed by Path.GetInvalidFileNameChars with replacement one for
		/// one, so the output keeps the input length; "a:b" with '_' becomes "a_b". Null input
		/// returns an empty string.
		/// </summary>
		public static string ReplaceInvalidFileNameChars(string value, char replacement)
		{
			if (value == null)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder(value.Length);
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (ContainsChar(c, invalidFileNameChars))
				{
					stringBuilder.Append(replacement);
				}
				else
				{
					stringBuilder.Append(c);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Deletes two fixed phrases, then returns the text between the first startMarker and the
		/// next endMarker. For "x[abc]y" with "[" and "]": startIndex 1, rest "[abc]y", end found
		/// at 4 so endIndex 5, length 5 - 1 - 1 = 3, result "abc". A missing start makes
		/// Substring(-1) throw, and a missing end gives a negative length; both are caught, logged
		/// and return empty.
		/// </summary>
		public static string ExtractString(string text, string startMarker, string endMarker)
		{
			string result = string.Empty;
			try
			{
				text = text.Replace("iTunes sync'ing", string.Empty);
				text = text.Replace("iTunes syncing", string.Empty);
				int startIndex = text.IndexOf(startMarker);
				string rest = text.Substring(startIndex);
				int endIndex = startIndex + rest.IndexOf(endMarker);
				int length = endIndex - startIndex - startMarker.Length;
				// Covers a startMarker that ends exactly at the end of the text, where nothing can
				// follow it.
				if (startIndex + startMarker.Length >= text.Length)
				{
					result = string.Empty;
				}
				else
				{
					result = text.Substring(startIndex + startMarker.Length, length);
				}
			}
			catch (Exception ex)
			{
				result = string.Empty;
				DebugLog.Write(text + " - Extract Exception: " + ex.Message, LogLevel.Error);
			}
			return result;
		}

		/// <summary>
		/// Linear scan that returns true on the first matching character.
		/// </summary>
		private static bool ContainsChar(char value, char[] chars)
		{
			char[] array = chars;
			int i = 0;
			while (i < array.Length)
			{
				char c = array[i];
				if (value == c)
				{
					return true;
				}
				i++;
			}
			return false;
		}

		/// <summary>
		/// True only when both registry keys open; a missing key, or any exception such as denied
		/// access, returns false.
		/// </summary>
		public static bool IsAppleSoftwareInstalled()
		{
			try
			{
				RegistryKey subKey = Registry.LocalMachine.OpenSubKey(RegisteredAppsKey);
				RegistryKey subKey2 = Registry.LocalMachine.OpenSubKey(MobileDeviceSupportKey);
				bool result;
				if (subKey != null)
				{
					result = subKey2 != null;
				}
				else
				{
					result = false;
				}
				return result;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Deletes a directory tree; a null, empty or nonexistent path counts as success. If the
		/// first delete throws, it waits two seconds and tries once more, and the result reflects
		/// only that second attempt.
		/// </summary>
		public static bool RemoveDirectory(string path)
		{
			bool result = true;
			try
			{
				if (!string.IsNullOrEmpty(path))
				{
					if (Directory.Exists(path))
					{
						Directory.Delete(path, true);
					}
				}
			}
			catch (Exception)
			{
				for (int attempt = 0; attempt < 1; attempt++)
				{
					try
					{
						Thread.Sleep(2000);
						Directory.Delete(path, true);
						result = true;
					}
					catch (Exception ex)
					{
						DebugLog.Write("FileX::RemoveDirectory - " + ex.Message, LogLevel.Error);
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false when the source is missing or any step throws, including deleting a locked
		/// destination when deleteFirst is set. File.Copy overwrites anyway, so deleteFirst only
		/// changes whether the old file is removed first.
		/// </summary>
		public static bool CopyFile(string source, string destination, bool deleteFirst = true)
		{
			bool result = true;
			try
			{
				if (!File.Exists(source))
				{
					return false;
				}
				if (deleteFirst)
				{
					File.Delete(destination);
				}
				File.Copy(source, destination, true);
				if (File.Exists(destination))
				{
					result = true;
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::CopyFile - " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True when the file is absent or zero bytes long. If checking throws, it logs and returns
		/// false, so an unreadable file is treated as present with content.
		/// </summary>
		public static bool IsMissingOrEmpty(string path)
		{
			bool result = false;
			try
			{
				if (!File.Exists(path))
				{
					return true;
				}
				FileInfo fileInfo = new FileInfo(path);
				if (fileInfo.Length <= 0L)
				{
					result = true;
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::Exists - " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Polls IsMissingOrEmpty once per second and returns true as soon as the file has content.
		/// The sleep comes before each check, so even a ready file costs a second. The do-while
		/// checks at least once even for attempts of 0 or less; attempts 3 means up to three checks
		/// over about three seconds.
		/// </summary>
		public static bool WaitForFile(string path, int attempts)
		{
			bool result = false;
			try
			{
				int num = 0;
				do
				{
					Thread.Sleep(1000);
					if (!IsMissingOrEmpty(path))
					{
						result = true;
						break;
					}
					num++;
				}
				while (num < attempts);
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::Unlock - " + ex.Message, LogLevel.Error);
			}
			return result;
		}

		/// <summary>
		/// Replaces any existing file with exactly data; a null array or an I/O error is logged and
		/// returns false.
		/// </summary>
		public static bool WriteFile(string path, byte[] data)
		{
			bool result = true;
			try
			{
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				FileStream fileStream = new FileStream(path, FileMode.Create);
				fileStream.Write(data, 0, data.Length);
				fileStream.Close();
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::WriteFile - " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// On success data holds the file's bytes; for a missing file it stays null and false is
		/// returned. A file over int.MaxValue bytes makes the checked cast throw before data is
		/// assigned, so data is null there too.
		/// </summary>
		public static bool ReadFile(string path, out byte[] data)
		{
			bool result = true;
			data = null;
			try
			{
				if (!File.Exists(path))
				{
					DebugLog.Write(path + " is missing!", LogLevel.Error);
					return false;
				}
				FileInfo fileInfo = new FileInfo(path);
				data = new byte[checked((int)fileInfo.Length)];
				FileStream fileStream = new FileStream(path, FileMode.Open);
				fileStream.Read(data, 0, (int)fileInfo.Length);
				fileStream.Close();
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::ReadFile - " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Byte search from startIndex that returns the first offset where pattern matches, or -1,
		/// and stops once fewer bytes remain than the pattern length. For data {1,2,3,2,3}, pattern
		/// {2,3} and startIndex 2 it rejects offset 2, matches at 3 and returns 3. An empty pattern
		/// matches at startIndex if that lies inside data.
		/// </summary>
		public static int IndexOf(byte[] data, byte[] pattern, int startIndex)
		{
			int num = startIndex;
			while (num < data.Length)
			{
				if (num + pattern.Length <= data.Length)
				{
					int num2 = 0;
					while (num2 < pattern.Length)
					{
						if (data[num + num2] != pattern[num2])
						{
							break;
						}
						num2++;
					}
					if (num2 == pattern.Length)
					{
						return num;
					}
				}
				else
				{
					break;
				}
				num++;
			}
			return -1;
		}

		/// <summary>
		/// Returns the cell as a byte array, or null for DBNull or any other type; a column name
		/// that is not in the row makes the DataRow indexer throw.
		/// </summary>
		public static byte[] GetBytes(DataRow row, string column)
		{
			byte[] array = null;
			object value = row[column];
			if (value is byte[])
			{
				array = (byte[])value;
			}
			return array;
		}

		/// <summary>
		/// Compares two 16-byte values as one 128-bit big-endian number on a little-endian host.
		/// The first eight bytes are reversed for BitConverter and compared, and bytes 8 to 15
		/// decide only on a tie. Equal inputs return false, and arrays shorter than 16 bytes throw.
		/// </summary>
		public static bool IsNonceGreater(byte[] first, byte[] second)
		{
			byte[] array = new byte[8];
			Array.Copy(first, 0, array, 0, 8);
			Array.Reverse(array);
			ulong num = BitConverter.ToUInt64(array, 0);
			Array.Copy(second, 0, array, 0, 8);
			Array.Reverse(array);
			ulong num2 = BitConverter.ToUInt64(array, 0);
			if (num == num2)
			{
				byte[] array2 = new byte[8];
				Array.Copy(first, 8, array2, 0, 8);
				Array.Reverse(array2);
				ulong num3 = BitConverter.ToUInt64(array2, 0);
				Array.Copy(second, 8, array2, 0, 8);
				Array.Reverse(array2);
				ulong num4 = BitConverter.ToUInt64(array2, 0);
				return num3 > num4;
			}
			return num > num2;
		}

		/// <summary>
		/// Adds one to a 16-byte value treated as two big-endian 64-bit halves, writes the result
		/// into the caller's array and returns it as a Guid. Bytes 8 to 15 are incremented first,
		/// and only their overflow leads into the carry path.
		/// </summary>
		public static Guid IncrementNonce(byte[] nonce)
		{
			byte[] array = new byte[8];
			byte[] array2 = new byte[8];
			Array.Copy(nonce, 8, array2, 0, 8);
			Array.Reverse(array2);
			ulong num = BitConverter.ToUInt64(array2, 0);
			try
			{
				num = checked(num + 1UL);
				array2 = BitConverter.GetBytes(num);
				Array.Reverse(array2);
				Array.Copy(array2, 0, nonce, 8, 8);
				return new Guid(nonce);
			}
			catch
			{
				// Carry path: the failed add left the low half untouched. The high half is
				// incremented, the whole array is cleared so the low half becomes zero, and the
				// new high bytes are stored. If the high half also overflows, a plain Exception is
				// thrown.
				Array.Copy(nonce, 0, array, 0, 8);
				Array.Reverse(array);
				ulong num2 = BitConverter.ToUInt64(array, 0);
				try
				{
					num2 = checked(num2 + 1UL);
					Array.Clear(nonce, 0, nonce.Length);
					array = BitConverter.GetBytes(num2);
					Array.Reverse(array);
					// Swaps the bytes of each adjacent pair of the high half (0 with 1, 2 with 3,
					// 4 with 5, 6 with 7) before it is stored.
					for (int i = 0; i < 4; i++)
					{
						byte b = array[i * 2];
						array[i * 2] = array[i * 2 + 1];
						array[i * 2 + 1] = b;
					}
					Array.Copy(array, 0, nonce, 0, 8);
					return new Guid(nonce);
				}
				catch
				{
					throw new Exception("Nonce increment error: Overflow");
				}
			}
		}

		/// <summary>
		/// ToByteArray returns a new array, so the write done by IncrementNonce leaves value
		/// unchanged. Bytes 8 to 15 of that array are the Guid's last eight bytes in display order,
		/// and that half is incremented first.
		/// </summary>
		public static Guid IncrementGuid(Guid value)
		{
			byte[] array = value.ToByteArray();
			return IncrementNonce(array);
		}

		/// <summary>
		/// Rotates the 32 bits left by count modulo 32. C# masks shift counts to five bits, so
		/// count 0 shifts right by 0 and returns value unchanged, and a negative count rotates
		/// right. 0x80000001 rotated by 1 gives 0x00000003.
		/// </summary>
		public static int RotateLeft(int value, int count)
		{
			count %= 32;
			return value << count | (int)((uint)value >> 32 - count);
		}

		/// <summary>
		/// Draws 0 to 98 and keeps the remainder by 3, so the digit is 0, 1 or 2, always after the
		/// one-digit prefix.
		/// </summary>
		public static string RandomDigitString()
		{
			string result;
			int num = new Random(Guid.NewGuid().GetHashCode()).Next(0, 99);
			num %= 3;
			result = NumberPrefixes.OneDigit() + num.ToString();
			return result;
		}

		/// <summary>
		/// Same extraction as GetBytes: a byte array, or null for DBNull or any other type.
		/// </summary>
		public static byte[] GetBlob(DataRow row, string column)
		{
			byte[] result = null;
			object value = row[column];
			if (value is byte[])
			{
				result = (byte[])value;
			}
			return result;
		}

		/// <summary>
		/// DBNull and failed conversions both return int.MinValue, so callers can tell them from a
		/// stored 0; failed conversions are also logged with the column and raw value.
		/// </summary>
		public static int GetInt32(DataRow row, string column)
		{
			int result = 0;
			object value = row[column];
			if (!Convert.IsDBNull(value))
			{
				try
				{
					result = Convert.ToInt32(value);
				}
				catch (Exception ex)
				{
					DebugLog.Write(string.Format("QueryDatabase( {0} ) Conversion error \"{1}\" ({2})", column, value.ToString(), ex.Message), LogLevel.Error);
					result = int.MinValue;
				}
			}
			else
			{
				result = int.MinValue;
			}
			return result;
		}

		/// <summary>
		/// Same rules as GetInt32, with long.MinValue as the sentinel for DBNull or a failed
		/// conversion.
		/// </summary>
		public static long GetInt64(DataRow row, string column)
		{
			long result = 0L;
			object value = row[column];
			if (!Convert.IsDBNull(value))
			{
				try
				{
					result = Convert.ToInt64(value);
				}
				catch (Exception ex)
				{
					DebugLog.Write(string.Format("QueryDatabase( {0} ) Conversion error \"{1}\" ({2})", column, value.ToString(), ex.Message), LogLevel.Error);
					result = long.MinValue;
				}
			}
			else
			{
				result = long.MinValue;
			}
			return result;
		}

		/// <summary>
		/// DBNull and failed conversions both return false, so a stored false and a missing value
		/// cannot be told apart here.
		/// </summary>
		public static bool GetBoolean(DataRow row, string column)
		{
			bool result = false;
			object value = row[column];
			if (!Convert.IsDBNull(value))
			{
				try
				{
					result = Convert.ToBoolean(value);
				}
				catch (Exception ex)
				{
					DebugLog.Write(string.Format("QueryDatabase( {0} ) Conversion error \"{1}\" ({2})", column, value.ToString(), ex.Message), LogLevel.Error);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// DBNull and failed conversions both return an empty string.
		/// </summary>
		public static string GetString(DataRow row, string column)
		{
			string result = string.Empty;
			object value = row[column];
			if (!Convert.IsDBNull(value))
			{
				try
				{
					result = Convert.ToString(value);
				}
				catch (Exception ex)
				{
					DebugLog.Write(string.Format("QueryDatabase( {0} ) Conversion error \"{1}\" ({2})", column, value.ToString(), ex.Message), LogLevel.Error);
					result = string.Empty;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Works with SQLite database files by path: OpenDatabase and CloseDatabase bracket each use,
	/// and failures are logged and reported as false rather than thrown. It also holds a whole-file
	/// reader.
	/// </summary>
	public static class SQLiteDatabase
	{
		/// <summary>
		/// Runs any query the caller supplies and returns true only when its first row's first
		/// column is a non-null integer above zero, which suits count queries. A missing file, an
		/// empty result, a null or zero count and any exception all return false. The finally block
		/// closes the connection whether or not it opened.
		/// </summary>
		public static bool TableExists(string path, string query)
		{
			bool result = true;
			SQLiteConnection sQLiteConnection = null;
			try
			{
				result = SQLiteDatabase.OpenDatabase(path, out sQLiteConnection);
				if (result)
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(query, sQLiteConnection))
					{
						using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
						{
							if (!sQLiteDataReader.Read() || sQLiteDataReader.IsDBNull(0))
							{
								result = false;
							}
							else
							{
								int num = sQLiteDataReader.GetInt32(0);
								if (num <= 0)
								{
									result = false;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("TableExists - Exception: " + ex.Message, LogLevel.Error);
				result = false;
			}
			finally
			{
				SQLiteDatabase.CloseDatabase(sQLiteConnection);
			}
			return result;
		}

		/// <summary>
		/// Runs VACUUM to rebuild the file; a missing file returns false before any connection is
		/// made.
		/// </summary>
		public static bool VacuumDatabase(string path)
		{
			bool result = true;
			try
			{
				if (!File.Exists(path))
				{
					return false;
				}
				SQLiteConnection connection;
				result = SQLiteDatabase.OpenDatabase(path, out connection);
				if (result)
				{
					SQLiteCommand sQLiteCommand = new SQLiteCommand(connection);
					sQLiteCommand.CommandText = "VACUUM";
					sQLiteCommand.ExecuteNonQuery();
					sQLiteCommand.Dispose();
					SQLiteDatabase.CloseDatabase(connection);
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("SQLite3::VacuumDB - Exception: " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		public static bool TableHasBackupHashColumn(SQLiteConnection connection, string tableName)
		{
			bool result = false;
			try
			{
				string cmdText = "SELECT COUNT(*) AS CNTREC FROM pragma_table_info(@tableName) WHERE name='backup_hash'";
				using (SQLiteCommand sQLiteCommand = new SQLiteCommand(cmdText, connection))
				{
					sQLiteCommand.Parameters.AddWithValue("@tableName", tableName);
					using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
					{
						while (sQLiteDataReader.Read())
						{
							if (!sQLiteDataReader.IsDBNull(0))
							{
								int num = sQLiteDataReader.GetInt32(0);
								if (num > 0)
								{
									result = true;
									break;
								}
							}
						}
						sQLiteDataReader.Close();
					}
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("TableHasColumn - Exception: " + ex.Message, LogLevel.Error);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Runs sql on a connection that is already open; any failure is logged and returns false.
		/// No transaction is started here.
		/// </summary>
		public static bool ExecuteNonQuery(string sql, SQLiteConnection connection)
		{
			bool result = true;
			try
			{
				SQLiteCommand sQLiteCommand = new SQLiteCommand(connection);
				try
				{
					sQLiteCommand.CommandText = sql;
					sQLiteCommand.ExecuteNonQuery();
					sQLiteCommand.Dispose();
				}
				finally
				{
					if (sQLiteCommand != null)
					{
						((IDisposable)sQLiteCommand).Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("Opening SQLite Database Exception: " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Opens existing files only: a missing path returns false with connection null, so no new
		/// database file is created. If Open throws, connection stays assigned but not open, and it
		/// can still be passed to CloseDatabase.
		/// </summary>
		public static bool OpenDatabase(string path, out SQLiteConnection connection)
		{
			bool result = true;
			connection = null;
			try
			{
				if (!File.Exists(path))
				{
					return false;
				}
				connection = new SQLiteConnection("Data Source=" + path + ";Version=3;");
				connection.Open();
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::OpenSQLiteDatabase - " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Null-safe, so it can be called from a finally block even when OpenDatabase left
		/// connection null.
		/// </summary>
		public static bool CloseDatabase(SQLiteConnection connection)
		{
			bool result = true;
			try
			{
				if (connection != null)
				{
					connection.Close();
					connection = null;
				}
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::CloseSQLiteDatabase - " + ex.Message, LogLevel.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Reads the whole file into one array sized from its length, or returns null if the file
		/// is missing or anything throws, including files too large for the checked cast. Each Read
		/// starts at the current position and asks for the remaining bytes, so a short read resumes
		/// where it stopped until Position reaches Length.
		/// </summary>
		public static byte[] ReadFileToEnd(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			try
			{
				FileStream fileStream = new FileStream(path, FileMode.Open);
				byte[] array = new byte[checked((int)fileStream.Length)];
				long num = fileStream.Length;
				while (fileStream.Position < fileStream.Length)
				{
					if (num > 2147483647L)
					{
						fileStream.Read(array, 0, int.MaxValue);
						num = 2147483647L;
					}
					else
					{
						fileStream.Read(array, (int)fileStream.Position, (int)num);
					}
					fileStream.Seek(fileStream.Position, SeekOrigin.Begin);
					num = fileStream.Length - fileStream.Position;
				}
				fileStream.Close();
				return array;
			}
			catch (Exception ex)
			{
				DebugLog.Write("FileX::ReadFileToEof - " + ex.Message, LogLevel.Error);
				return null;
			}
		}
	}

	/// <summary>
	/// Inflates gzip data into a file. Every overload ends in the four-argument DecompressStream,
	/// with 65536-byte reads unless a buffer size is given.
	/// </summary>
	public static class GZipExtractor
	{
		private const int DefaultBufferSize = 65536;

		/// <summary>
		/// Opens source for reading and disposes that file stream when decompression finishes or
		/// throws; errors while opening the file are not caught.
		/// </summary>
		public static bool Decompress(string source, string destination, ProgressChangedEventHandler progress)
		{
			Stream fileStream = File.OpenRead(source);
			try
			{
				return GZipExtractor.DecompressStream(fileStream, destination, progress);
			}
			finally
			{
				if (fileStream != null)
				{
					((IDisposable)fileStream).Dispose();
				}
			}
		}

		/// <summary>
		/// Disposing the GZipStream inside DecompressStream also disposes source, so the caller's
		/// stream is closed afterwards.
		/// </summary>
		public static bool Decompress(Stream source, string destination, ProgressChangedEventHandler progress)
		{
			return GZipExtractor.DecompressStream(source, destination, 65536, progress);
		}

		public static bool Decompress(Stream source, string destination, int bufferSize, ProgressChangedEventHandler progress)
		{
			return GZipExtractor.DecompressStream(source, destination, bufferSize, progress);
		}

		public static bool DecompressStream(Stream source, string destination, ProgressChangedEventHandler progress)
		{
			return GZipExtractor.DecompressStream(source, destination, 65536, progress);
		}

		/// <summary>
		/// A null source or empty destination returns false before anything is touched. Otherwise
		/// it creates the destination folder, creates or truncates the file, and copies
		/// decompressed blocks until Read returns 0. Exceptions from reading or writing reach the
		/// caller.
		/// </summary>
		public static bool DecompressStream(Stream source, string destination, int bufferSize, ProgressChangedEventHandler progress)
		{
			if (source == null || string.IsNullOrEmpty(destination))
			{
				return false;
			}
			bool result = false;
			using (GZipStream gZipStream = new GZipStream(source, CompressionMode.Decompress))
			{
				byte[] array = new byte[bufferSize];
				string directoryName = Path.GetDirectoryName(destination);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				if (!string.IsNullOrEmpty(destination))
				{
					using (FileStream fileStream = new FileStream(destination, FileMode.Create))
					{
						int num3;
						long num = 0L;
						long num2 = 0L;
						try
						{
							// A total is known only if the stream can seek; otherwise it stays 0,
							// no progress is reported and the final check passes.
							if (gZipStream.CanSeek)
							{
								num = gZipStream.Length;
							}
						}
						catch
						{
						}
						while (true)
						{
							num3 = gZipStream.Read(array, 0, array.Length);
							if (num3 > 0)
							{
								num2 += num3;
								fileStream.Write(array, 0, num3);
								if (progress != null && num > 0L)
								{
									// Percentage of decompressed bytes over the total, so 32768 of
									// 131072 bytes reports 25; the handler is called with a null
									// sender.
									int progressPercentage = (int)((double)num2 / (double)num * 100.0);
									ProgressChangedEventArgs e = new ProgressChangedEventArgs(progressPercentage, null);
									progress(null, e);
								}
							}
							else
							{
								break;
							}
						}
						// True when at least the known total was written; with an unknown total,
						// any copy that completes counts as success.
						result = (num2 >= num);
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Fixed layout for native interop: nineteen inline 184-character strings, three 64-bit values
	/// and a 4-character code. With no StructLayout attribute C# uses sequential layout, so fields
	/// marshal in declaration order. ByValTStr counts the terminating null in SizeConst, so each
	/// text keeps at most 183 characters and Code at most 3.
	/// </summary>
	public struct DeviceRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text1;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text2;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text3;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text4;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text5;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text6;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text7;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text8;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text9;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text10;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text11;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text12;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text13;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text14;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text15;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text16;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text17;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text18;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 184)]
		public string Text19;

		public ulong Value1;

		public ulong Value2;

		public ulong Value3;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string Code;

		/// <summary>
		/// Template built once by the static constructor, which passes it through
		/// NativeHelpers.Initialize before Default can return it.
		/// </summary>
		private static DeviceRecord defaultValue;

		static DeviceRecord()
		{
			DeviceRecord value = default(DeviceRecord);
			NativeHelpers.Initialize(ref value);
			defaultValue = value;
		}

		/// <summary>
		/// Returns the template by value, so changing the returned struct leaves later results of
		/// Default unchanged.
		/// </summary>
		public static DeviceRecord Default
		{
			get
			{
				return defaultValue;
			}
		}
	}
}
