/*
 * Runs a Win32 message loop for the current thread, works out application paths and company and
 * product names from the entry assembly, and loads a table of strings from an embedded resource.
 * DispatchPump.Begin records the calling thread and then calls Dispatch repeatedly until Halt or
 * message 18 ends the loop; Idle is raised whenever the queue is empty. The path and name
 * properties cache their results in static fields, and the name lookups do this under one shared
 * lock. EmbeddedStrings loads its byte table once through RMScope, which skips a four-byte header
 * and can decrypt and inflate the rest. GetString then reads length-prefixed UTF-16 strings out of
 * that table.
 */
namespace Multimedia.Converter
{
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Cryptography;
	using System.Security.Permissions;
	using System.Text;
	using System.Threading;

	/// <summary>
	/// Defines properties, methods, and events for message loop.
	/// </summary>
	internal static class DispatchPump
	{
		/// <summary>
		/// Set by Halt, or by Dispatch when it receives message 18; once true, Begin's loop exits
		/// after the current Dispatch call, and nothing here resets it.
		/// </summary>
		private static bool loopEnded;
		/// <summary>
		/// Thread id captured by Begin; Halt posts its stop message to this thread, so Begin must
		/// already be running for that message to wake the loop.
		/// </summary>
		private static int mainThreadId;

		/// <summary>
		/// Lazily filled caches; each stays null until its property or helper first computes a
		/// value, which is then reused on later calls.
		/// </summary>
		private static string startupPath;
		private static string activationPath;
		private static string companyName;
		private static string productName;
		private static FileVersionInfo fileVersionInfo;
		private static Type typeofMain;

		/// <summary>
		/// Backing delegates for the ThreadException and Idle events; the custom add and remove
		/// accessors swap them without taking a lock.
		/// </summary>
		private static ThreadExceptionEventHandler _threadException;
		private static EventHandler _threadIdle;

		/// <summary>
		/// Guards the name caches; Monitor locks are re-entrant, so CompanyName can call
		/// GetFileVersionInfo, GetMainTargetType and ProductName while already holding it.
		/// </summary>
		private static readonly Object InternalSyncObject = new Object();

		/// <summary>
		/// Sets the flag first, then posts message 18, so a loop blocked in WaitMessage wakes up,
		/// reads the message and leaves at the loop test.
		/// </summary>
		public static void Halt()
		{
			DispatchPump.loopEnded = true;
			NativeMethods.PostThreadMessage(DispatchPump.mainThreadId, 18, 0, 0);
		}

		public static void Dispatch()
		{
			NativeMethods.MSG msg = new NativeMethods.MSG();
			// The final 0 peeks without removing the message, so this only tests whether one is
			// waiting; the GetMessage call below is what actually dequeues it.
			bool result = NativeMethods.PeekMessage(ref msg, NativeMethods.NullHandleRef, 0, 0, 0);
			
			if (result)
			{
				// A message with no window takes the ANSI path; for a window, the W or A functions
				// are chosen to match whether that window is Unicode.
				bool isUnicode = msg.hwnd != IntPtr.Zero && NativeMethods.IsWindowUnicode(new HandleRef(null, msg.hwnd));
				
				if (isUnicode)
				{
					NativeMethods.GetMessageW(ref msg, NativeMethods.NullHandleRef, 0, 0);
				}
				else
				{
					NativeMethods.GetMessageA(ref msg, NativeMethods.NullHandleRef, 0, 0);
				}
				
				// Message 18 is never translated or dispatched; it only ends the loop.
				if (msg.message != 18)
				{
					NativeMethods.TranslateMessage(ref msg);
				
					if (isUnicode)
					{
						NativeMethods.DispatchMessageW(ref msg);
					}
					else
					{
						NativeMethods.DispatchMessageA(ref msg);
					}
				}
				else
				{
					DispatchPump.loopEnded = true;
				}
			}
			else
			{
				// Empty queue: Idle is raised, then the thread blocks until a new message arrives,
				// so the loop does not spin.
				DispatchPump.OnIdle(EventArgs.Empty);
				NativeMethods.WaitMessage();
			}
		}

		/// <summary>
		/// Must be called on the thread whose queue is to be pumped; it returns only once loopEnded
		/// has been set.
		/// </summary>
		public static void Begin()
		{
			DispatchPump.mainThreadId = NativeMethods.GetCurrentThreadId();

			while (!DispatchPump.loopEnded)
			{
				DispatchPump.Dispatch();
			}
		}

		public static void OnThreadException(Exception pLocalException)
		{
			// The delegate is copied first, so a concurrent remove cannot null it between the
			// check and the call; the sender is the current Thread object.
			ThreadExceptionEventHandler threadExceptionHandler = DispatchPump._threadException;

			if (threadExceptionHandler != null)
			{
				threadExceptionHandler(Thread.CurrentThread, new ThreadExceptionEventArgs(pLocalException));
			}
		}

		public static void OnIdle(EventArgs pLocalException)
		{
			EventHandler threadIdleHandler = DispatchPump._threadIdle;

			if (threadIdleHandler != null)
			{
				threadIdleHandler(Thread.CurrentThread, pLocalException);
			}
		}

		/// <summary>
		/// Asserts path-discovery rights over all files only for the GetFullPath call, and reverts
		/// the assert in finally even when GetFullPath throws; any such exception still propagates
		/// to the caller.
		/// </summary>
		internal static String GetFullPathWithAssert(String path)
		{
			var result = path;
			FileIOPermission permission = new FileIOPermission(PermissionState.None);
			permission.AllFiles = FileIOPermissionAccess.PathDiscovery;
			permission.Assert();
			
			try
			{
				result = Path.GetFullPath(path);
			}
			finally
			{
				CodeAccessPermission.RevertAssert();
			}
			
			return result;
		}

		/// <summary>
		/// Computed once under the lock: from the module that holds the entry point's type when
		/// there is one, otherwise from ApplicationStartupPath.
		/// </summary>
		private static FileVersionInfo GetFileVersionInfo()
		{
			lock (InternalSyncObject)
			{
				if (fileVersionInfo == null)
				{
					Type callingType = GetMainTargetType();
					
					if (callingType != null)
					{
						var permission = new FileIOPermission(PermissionState.None);
						permission.AllFiles = FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery;
						permission.Assert();
						
						try
						{
							DispatchPump.fileVersionInfo = FileVersionInfo.GetVersionInfo(callingType.Module.FullyQualifiedName);
						}
						finally
						{
							CodeAccessPermission.RevertAssert();
						}
					}
					else
					{
						DispatchPump.fileVersionInfo = FileVersionInfo.GetVersionInfo(ApplicationStartupPath);
					}
				}
			}
			
			return DispatchPump.fileVersionInfo;
		}

		/// <summary>
		/// Stays null when there is no entry assembly, so callers fall back to other sources; a
		/// later call tries again.
		/// </summary>
		private static Type GetMainTargetType()
		{
			lock (InternalSyncObject)
			{
				if (DispatchPump.typeofMain == null)
				{
					var executionAssembly = Assembly.GetEntryAssembly();

					if (executionAssembly != null)
					{
						DispatchPump.typeofMain = executionAssembly.EntryPoint.ReflectedType;
					}
				}
			}
			
			return DispatchPump.typeofMain;
		}

		/// <summary>
		/// Returns the directory of the process executable (GetModuleFileName with a null module
		/// handle, into a 260-character buffer), cached after the first call; the PathDiscovery
		/// demand runs on every call, cached or not.
		/// </summary>
		public static string ApplicationFilePath
		{
			get
			{
				if (activationPath == null)
				{
					StringBuilder pathBuffer = new StringBuilder(260);
					NativeMethods.GetModuleFileName(NativeMethods.NullHandleRef, pathBuffer, pathBuffer.Capacity);
				
					activationPath = Path.GetDirectoryName(pathBuffer.ToString());
				}
				
				FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.PathDiscovery, activationPath);
				permission.Demand();
				
				return activationPath;
			}
		}

		/// <summary>
		/// Prefers the entry assembly's escaped code base: when its scheme equals table string 1,
		/// it is converted with NativeMethods.GetLocalPath; otherwise the URI text is kept. With no
		/// entry assembly, the process module path is expanded through GetFullPathWithAssert.
		/// </summary>
		public static string ApplicationStartupPath
		{
			get
			{
				if (startupPath == null)
				{
					Assembly executingAssembly = Assembly.GetEntryAssembly();
					
					if (executingAssembly != null)
					{
						string absoluteUri = executingAssembly.EscapedCodeBase;
						Uri retUri = new Uri(absoluteUri);
						
						if (string.Equals(retUri.Scheme, EmbeddedStrings.GetString(1)))
						{
							startupPath = NativeMethods.GetLocalPath(absoluteUri);
						}
						else
						{
							startupPath = retUri.ToString();
						}
					}
					else
					{
						StringBuilder pathBuilder = new StringBuilder(260);
						NativeMethods.GetModuleFileName(NativeMethods.NullHandleRef, pathBuilder, pathBuilder.Capacity);
					
						startupPath = GetFullPathWithAssert(pathBuilder.ToString());
					}
				}
				
				// The demand is made only for paths whose scheme equals table string 1, and it
				// repeats on every call.
				Uri executionUri = new Uri(startupPath);
				
				if (string.Equals(executionUri.Scheme, EmbeddedStrings.GetString(1)))
				{
					FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.PathDiscovery, startupPath);
					permission.Demand();
				}
				
				return startupPath;
			}
		}

		/// <summary>
		/// Tries three sources until one yields non-empty text: the entry assembly's
		/// AssemblyCompany attribute, then the trimmed company field of the file version info, then
		/// the entry type's namespace up to the first occurrence of table string 10 (the whole
		/// namespace if it has none). An empty namespace falls back to ProductName.
		/// </summary>
		public static string CompanyName
		{
			get
			{
				lock (InternalSyncObject)
				{
					if (companyName == null)
					{
						Assembly executingAssembly = Assembly.GetEntryAssembly();
						
						if (executingAssembly != null)
						{
							object[] customAttributeContainer = executingAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
						
							if (customAttributeContainer != null && customAttributeContainer.Length > 0)
							{
								companyName = ((AssemblyCompanyAttribute)customAttributeContainer[0]).Company;
							}
						}
						
						if (companyName == null || companyName.Length == 0)
						{
							companyName = GetFileVersionInfo().CompanyName;
							
							if (companyName != null)
							{
								companyName = companyName.Trim();
							}
						}
						
						if (companyName == null || companyName.Length == 0)
						{
							Type mainType = GetMainTargetType();
							
							if (mainType != null)
							{
								string rootNameSpace = mainType.Namespace;
						
								if (!String.IsNullOrEmpty(rootNameSpace))
								{
									int firstDot = rootNameSpace.IndexOf(EmbeddedStrings.GetString(10));
							
									if (firstDot != -1)
									{
										companyName = rootNameSpace.Substring(0, firstDot);
									}
									else
									{
										companyName = rootNameSpace;
									}
								}
								else
								{
									companyName = ProductName;
								}
							}
						}
					}
				}
				
				return companyName;
			}
		}

		/// <summary>
		/// Uses the same fallback order as CompanyName, but at the namespace step it keeps the text
		/// after the last occurrence of table string 10. It takes the whole namespace when the
		/// separator is missing or is the final character, and the entry type's simple name when
		/// the namespace is empty.
		/// </summary>
		public static string ProductName
		{
			get
			{
				lock (InternalSyncObject)
				{
					if (productName == null)
					{
						Assembly executingAssembly = Assembly.GetEntryAssembly();
					
						if (executingAssembly != null)
						{
							object[] customAttributeContainer = executingAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
						
							if (customAttributeContainer != null && customAttributeContainer.Length > 0)
							{
								productName = ((AssemblyProductAttribute)customAttributeContainer[0]).Product;
							}
						}
						
						if (productName == null || productName.Length == 0)
						{
							productName = GetFileVersionInfo().ProductName;
							
							if (productName != null)
							{
								productName = productName.Trim();
							}
						}
						
						if (productName == null || productName.Length == 0)
						{
							Type mainType = GetMainTargetType();
							
							if (mainType != null)
							{
								string rootNameSpace = mainType.Namespace;
						
								if (!String.IsNullOrEmpty(rootNameSpace))
								{
									int lastDot = rootNameSpace.LastIndexOf(EmbeddedStrings.GetString(10));
							
									if (lastDot != -1)
									{
										if (lastDot < rootNameSpace.Length - 1)
										{
											productName = rootNameSpace.Substring(lastDot + 1);
										}
										else
										{
											productName = rootNameSpace;
										}
									}
									else
									{
										productName = rootNameSpace;
									}
								}
								else
								{
									productName = mainType.Name;
								}
							}
						}
					}
				}
				
				return productName;
			}
		}

		/// <summary>
		/// Reads the current delegate, builds the combined one and installs it with CompareExchange
		/// only if no other thread changed the field in the meantime; otherwise it retries with the
		/// value it found. Remove works the same way using Delegate.Remove.
		/// </summary>
		public static event ThreadExceptionEventHandler ThreadException
		{
			add
			{
				ThreadExceptionEventHandler originalHandler;
				var interlockedNewValue = DispatchPump._threadException;
				
				do
				{
					originalHandler = interlockedNewValue;
					interlockedNewValue = Interlocked.CompareExchange(ref DispatchPump._threadException, (ThreadExceptionEventHandler)Delegate.Combine(originalHandler, value), originalHandler);
				} while (interlockedNewValue != originalHandler);
			}
			remove
			{
				ThreadExceptionEventHandler originalHandler;
				var interlockedNewValue = DispatchPump._threadException;
				
				do
				{
					originalHandler = interlockedNewValue;
					interlockedNewValue = Interlocked.CompareExchange(ref DispatchPump._threadException, (ThreadExceptionEventHandler)Delegate.Remove(originalHandler, value), originalHandler);
				} while (interlockedNewValue != originalHandler);
			}
		}

		/// <summary>
		/// Uses the same compare-and-swap retry loop as ThreadException.
		/// </summary>
		public static event EventHandler Idle
		{
			add
			{
				EventHandler originalHandler;
				var interlockedNewValue = DispatchPump._threadIdle;
				
				do
				{
					originalHandler = interlockedNewValue;
					interlockedNewValue = Interlocked.CompareExchange(ref DispatchPump._threadIdle, (EventHandler)Delegate.Combine(originalHandler, value), originalHandler);
				} while (interlockedNewValue != originalHandler);
			}
			remove
			{
				EventHandler originalHandler;
				var interlockedNewValue = DispatchPump._threadIdle;
				
				do
				{
					originalHandler = interlockedNewValue;
					interlockedNewValue = Interlocked.CompareExchange(ref DispatchPump._threadIdle, (EventHandler)Delegate.Remove(originalHandler, value), originalHandler);
				} while (interlockedNewValue != originalHandler);
			}
		}
	}
	
	/// <summary>
	/// Holds the byte table decoded once by the static constructor; GetString reads strings from it
	/// by byte offset.
	/// </summary>
	internal class EmbeddedStrings
	{
		internal static readonly byte[] theEncodedData;

		static EmbeddedStrings()
		{
			if (theEncodedData == null)
			{
				// Builds the manifest resource name from the Base64 literal, then passes that
				// resource's stream to RMScope to be decoded.
				var sourceEncoded = "V3NDb252ZXJ0ZXIk";
				var decoded = Convert.FromBase64String(sourceEncoded);
				sourceEncoded = Encoding.UTF8.GetString(decoded, 0, decoded.Length);
				var currentAssembly = Assembly.GetExecutingAssembly();
				Stream resourceStream = currentAssembly.GetManifestResourceStream(sourceEncoded);
				theEncodedData = RMScope.ReadResource(0x61L, resourceStream);
			}
		}

		/// <summary>
		/// stringStart is the byte offset of a length prefix. If the high bit is clear, one byte
		/// holds a length of 0 to 127; if the top bits are 10, two bytes hold a 14-bit length; if
		/// they are 11, four bytes hold a 30-bit length. Example: the prefix 0x81 0x02 gives (0x01
		/// &lt;&lt; 8) | 0x02 = 258 bytes, which decode as 129 UTF-16 characters.
		/// </summary>
		internal static string GetString(int stringStart)
		{
			int length = 0;
			
			if ((theEncodedData[stringStart] & 0x80) == 0)
			{
				length = theEncodedData[stringStart];
				stringStart++;
			}
			else if ((theEncodedData[stringStart] & 0x40) == 0)
			{
				length = (theEncodedData[stringStart] & ~0x80) << 8;
				length |= theEncodedData[stringStart + 1];
				stringStart += 2;
			}
			else
			{
				length = (theEncodedData[stringStart] & ~0xC0) << 24;
				length |= theEncodedData[stringStart + 1] << 16;
				length |= theEncodedData[stringStart + 2] << 8;
				length |= theEncodedData[stringStart + 3];
				stringStart += 4;
			}
			
			// A zero length returns String.Empty; other strings are interned, so repeated calls
			// for the same offset return one shared instance.
			if (length < 1)
			{
				return string.Empty;
			}
			else
			{
				string source = Encoding.Unicode.GetString(theEncodedData, stringStart, length);
				
				return String.Intern(source);
			}
		}
	}
	
	/// <summary>
	/// Decodes resource streams into byte arrays; every decode reuses the two static MemoryStreams
	/// as scratch buffers, and ReadResource takes syncObject around that use.
	/// </summary>
	internal class RMScope
	{
		private static readonly object syncObject;
		private static readonly int MemoryMaxSize;
		private static readonly int MemoryMinSize;
		private static readonly MemoryStream MemoryStreamFromPool;
		private static readonly MemoryStream FixedMemoryBuffer;

		static RMScope()
		{
			MemoryMaxSize = int.MaxValue;
			MemoryMinSize = int.MinValue;
			MemoryStreamFromPool = new MemoryStream(0);
			FixedMemoryBuffer = new MemoryStream(0);
			syncObject = new object();
		}

		/// <summary>
		/// Returns the simple name, meaning the text before the first comma of FullName, or the
		/// whole name when there is no comma.
		/// </summary>
		private static string GetAssemblyName(Assembly assemblyYearned)
		{
			var fullName = assemblyYearned.FullName;
			int separatorPosition = fullName.IndexOf(',');
			
			if (separatorPosition >= 0)
			{
				fullName = fullName.Substring(0, separatorPosition);
			}
			
			return fullName;
		}

		/// <summary>
		/// Parses the 16 hex digits after PublicKeyToken= into 8 bytes, reversed from
		/// BitConverter's order so that on little-endian hosts they follow the text; for example,
		/// token 0011223344556677 gives bytes 00 11 22 33 44 55 66 77. Returns null when the token
		/// is absent, when it starts with n, or when anything throws.
		/// </summary>
		private static byte[] GetPublicKey(Assembly assemblyYearned)
		{
			try
			{
				var fullName = assemblyYearned.FullName;
				
				int sampleTokenPosition = fullName.IndexOf("PublicKeyToken=");
				
				if (sampleTokenPosition < 0)
				{
					sampleTokenPosition = fullName.IndexOf("publickeytoken=");
				}
				
				if (sampleTokenPosition < 0)
				{
					return null;
				}
				
				sampleTokenPosition += 15;
				
				if (fullName[sampleTokenPosition] == 'n' || fullName[sampleTokenPosition] == 'N')
				{
					return null;
				}
				
				var keyText = fullName.Substring(sampleTokenPosition, 16);
				long keyValue = long.Parse(keyText, NumberStyles.HexNumber);
				var keyBytes = BitConverter.GetBytes(keyValue);
				Array.Reverse(keyBytes);
				
				return keyBytes;
			}
			catch
			{
			}
			
			return null;
		}

		internal static byte[] ReadResource(Stream resourceStream)
		{
			byte[] content;
			
			lock (RMScope.syncObject)
			{
				content = DecodeResource(0x61L, resourceStream);
			}
			
			return content;
		}

		/// <summary>
		/// Tries the locked path first; if the host refuses it with HostProtectionException, the
		/// same decode runs without the lock.
		/// </summary>
		internal static byte[] ReadResource(long readOffset, Stream resourceStream)
		{
			try
			{
				return RMScope.ReadResource(resourceStream);
			}
			catch (HostProtectionException)
			{
				return RMScope.DecodeResource(0x61L, resourceStream);
			}
		}

		/// <summary>
		/// Expects a 4-byte header whose first byte, bitwise inverted, carries flags; when flag 2
		/// is set, an 8-byte IV and an 8-byte DES key follow before the data. Flag 2 means
		/// DES-decrypt, and flag 8 means inflate with Deflate; with neither flag, the bytes after
		/// the header are returned unchanged.
		/// </summary>
		internal static byte[] DecodeResource(long openOffset, Stream resourceStream)
		{
			Stream inflatedStream = resourceStream;
			MemoryStream targetMemory = null;
			ushort fixedModifiers = (ushort)resourceStream.ReadByte();
			fixedModifiers = (ushort)~fixedModifiers;
			
			for (int sequenceIndex = 1; sequenceIndex < 4; sequenceIndex++)
			{
				resourceStream.ReadByte();
			}
			
			if ((fixedModifiers & 2) != 0)
			{
				var des = new DESCryptoServiceProvider();
				var iv = new byte[8];
				resourceStream.Read(iv, 0, 8);
				des.IV = iv;
				var key = new byte[8];
				resourceStream.Read(key, 0, 8);
				bool keyIsEmpty = true;
				byte[] keyBytes = key;
				int keyIndex = 0;
				
				while (keyIndex < keyBytes.Length)
				{
					var sample = keyBytes[keyIndex];
					
					if (sample != 0)
					{
						keyIsEmpty = false;
						break;
					}
					
					keyIndex++;
				}
				
				// If every stored key byte is zero, the key is taken from the executing assembly's
				// public key token instead.
				if (keyIsEmpty)
				{
					key = GetPublicKey(Assembly.GetExecutingAssembly());
				}
				
				des.Key = key;
				
				if (MemoryStreamFromPool == null)
				{
					if (MemoryMaxSize == int.MaxValue)
					{
						MemoryStreamFromPool.Capacity = (int)resourceStream.Length;
					}
					else
					{
						MemoryStreamFromPool.Capacity = MemoryMaxSize;
					}
				}
				
				MemoryStreamFromPool.Position = 0L;
				var decryptor = des.CreateDecryptor();
				int inputBlockSize = decryptor.InputBlockSize;
				var outputBlock = new byte[decryptor.OutputBlockSize];
				var inputBlock = new byte[decryptor.InputBlockSize];
				var blockStart = (int)resourceStream.Position;
				
				// Whole blocks are decrypted only while at least one byte follows the block, so
				// the last 1 to 8 bytes always go to TransformFinalBlock, which strips the
				// padding. Example with 8-byte blocks and a 52-byte stream: data starts at 20, the
				// loop handles blocks at 20, 28 and 36, and bytes 44 to 52 form the final block.
				while (blockStart + inputBlockSize < resourceStream.Length)
				{
					resourceStream.Read(inputBlock, 0, inputBlockSize);
					int bytesDecrypted = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
					MemoryStreamFromPool.Write(outputBlock, 0, bytesDecrypted);
					blockStart += inputBlockSize;
				}
				
				resourceStream.Read(inputBlock, 0, (int)(resourceStream.Length - blockStart));
				var endportion = decryptor.TransformFinalBlock(inputBlock, 0, (int)(resourceStream.Length - blockStart));
				MemoryStreamFromPool.Write(endportion, 0, endportion.Length);
				// Rewinds so the Deflate stage reads the decrypted copy from its start.
				inflatedStream = MemoryStreamFromPool;
				inflatedStream.Position = 0L;
				targetMemory = MemoryStreamFromPool;
			}
			
			if ((fixedModifiers & 8) != 0)
			{
				// If inflation throws, the exception is swallowed and targetMemory keeps its
				// earlier value: the decrypted stream, or null when nothing was decrypted.
				try
				{
					if (FixedMemoryBuffer == null)
					{
						if (MemoryMinSize == int.MinValue)
						{
							FixedMemoryBuffer.Capacity = (int)inflatedStream.Length * 2;
						}
						else
						{
							FixedMemoryBuffer.Capacity = MemoryMinSize;
						}
					}
					
					FixedMemoryBuffer.Position = 0L;
					var decompressor = new DeflateStream(inflatedStream, CompressionMode.Decompress);
					// Reads in 1000-byte chunks and stops after the first read that returns less
					// than a full chunk.
					int targetPacketSize = 1000;
					var packetholder = new byte[targetPacketSize];
					
					int bytesHasDecompressed;
					
					do
					{
						bytesHasDecompressed = decompressor.Read(packetholder, 0, targetPacketSize);
						
						if (bytesHasDecompressed > 0)
						{
							FixedMemoryBuffer.Write(packetholder, 0, bytesHasDecompressed);
						}
					} while (bytesHasDecompressed >= targetPacketSize);
					
					targetMemory = FixedMemoryBuffer;
				}
				catch (Exception)
				{
				}
			}
			
			// Returns a copy of the pooled stream filled by the last stage that succeeded.
			if (targetMemory != null)
			{
				return targetMemory.ToArray();
			}
			
			// Neither stage produced output, so the rest of the resource after the header is
			// returned; checked makes an oversized length throw instead of wrapping.
			var decompressBuffer = new byte[checked((int)(resourceStream.Length - resourceStream.Position))];
			resourceStream.Read(decompressBuffer, 0, decompressBuffer.Length);
			
			return decompressBuffer;
		}
	}
}
