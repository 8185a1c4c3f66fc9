using System;
using System.IO;

using ZALRELIN;
using ZALRELIN.Tasks;
using ZALRELIN.Device;
using ZALRELIN.Logger;
using ZALRELIN.Utilities;

namespace A
{
	/// <summary>
	/// IOS file class
	/// </summary>
	public class IOSFileStream : IDisposable
	{
		#region Private data
		private AFCFileService m_pDevice;
		private long m_nHandle;
		private string m_sPath;
		private IYE m_eMode;
		internal static volatile int cf;
		#endregion

#region Constructor
		/// <summary>
		/// Main constructor
		/// </summary>
		public IOSFileStream(AFCFileService pDevice, string sPath, IYE eMode)
		{
			m_pDevice = pDevice;
			m_eMode = eMode;
			m_sPath = sPath;
		}

		/// <summary>
		/// The finalizer passes false, which releases nothing; the handle is freed only by Dispose
		/// or ve.
		/// </summary>
		~IOSFileStream()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				ve();
			}
		}
#endregion
		
#region Open
		/// <summary>
		/// If EB is false before any attempt, the loop ends at once and CCF.I comes back with no
		/// handle opened, so callers must check IsOpen. The connection errors CB, DB, JB and KB
		/// close, reconnect and retry once, and a second one throws KUD. GB throws PUD in mode
		/// IYE.BB and LUD otherwise. Any unlisted error throws MUD or KUD carrying its number.
		/// </summary>
		public CCF I()
		{
			bool bReconnected = false;

			CCF eError = CCF.I;
			while (true)
			{
				if (!((QBF)m_pDevice).EB)
				{
					break;
				}

				m_nHandle = 0;
				eError = m_pDevice.FileSystem.I(m_sPath, m_eMode, out m_nHandle);
				if (eError == CCF.I)
				{
					cf++;
					break;
				}

				switch (eError)
				{
					case CCF.BB: 
						throw new QUD();
					case CCF.CB:
					case CCF.DB:
					case CCF.JB:
					case CCF.KB:
						if (!bReconnected)
						{
							VPK.I("FileName: ", UPK.Error);
							m_pDevice.CB();
							bool bReconnect = m_pDevice.BB();
							bReconnected = true;
						}
						else
						{
							throw new KUD("The file could not be opened.");
						}
						break;
					case CCF.GB:
						if (m_eMode == IYE.BB)
						{
							throw new PUD(String.Format("The '{0}' folder already exists.", RPK.AB(m_sPath)));
						}
						throw new LUD(m_sPath);
					case CCF.QB:
						throw new OUD();
					default:
						if (m_eMode == IYE.BB)
						{
							throw new MUD(String.Format("The '{0}' folder cannot be opened.", m_sPath), (int)eError);
						}
						throw new KUD(String.Format("The '{0}' file cannot be opened ({1}).", m_sPath, (int)eError), (int)eError);
				}
			}

			return eError;
		}

		/// <summary>
		/// Does nothing when no handle is open. The release goes through b_, so closing never
		/// triggers a reconnect, and it is skipped when EB is false; the handle is cleared in every
		/// case.
		/// </summary>
		public void ve()
		{
			if (m_nHandle != 0)
			{
				cf--;
				CCF eClose = BB();
				AFCClient pFileSystem = m_pDevice.b_;
				if (pFileSystem != null)
				{
					if (((QBF)m_pDevice).EB)
					{
						CCF eRelease = pFileSystem.I(m_nHandle);
					}
				}
				m_nHandle = 0;
			}
		}
#endregion

#region Flush
		public CCF Z()
		{
			return m_pDevice.FileSystem.I(m_nHandle, ACF.Z);
		}
#endregion

#region End of file
		public CCF AB()
		{
			return m_pDevice.FileSystem.I(m_nHandle, ACF.AB);
		}
#endregion

#region Close
		public CCF BB()
		{
			return CCF.I;
		}
#endregion

#region Read
		public CCF I(byte[] buffer, int offset, int nCount, out int nRead)
		{
			return m_pDevice.FileSystem.I(m_nHandle, buffer, offset, nCount, out nRead);
		}
#endregion

#region Write
		public CCF Z(byte[] buffer, int offset, int nCount, out int nWritten)
		{
			return m_pDevice.FileSystem.Z(m_nHandle, buffer, offset, nCount, out nWritten);
		}
#endregion

#region Truncate
		public CCF I(long nNewSize)
		{
			return m_pDevice.FileSystem.AB(m_nHandle, nNewSize);
		}
#endregion

#region Seek
		public CCF I(SeekOrigin origin, long nOffset)
		{
			return m_pDevice.FileSystem.I(m_nHandle, origin, nOffset);
		}

		public CCF I(out long nPosition)
		{
			return m_pDevice.FileSystem.I(m_nHandle, out nPosition);
		}

		/// <summary>
		/// Saves the position, seeks to the end to read the size, then seeks back. At position 100
		/// in a 4096-byte file it returns 4096 and leaves the position at 100.
		/// </summary>
		public long Length
		{
			get
			{
				long nPosition;
				I(out nPosition);

				CCF eSeek = I(SeekOrigin.End, 0);
				long nSize;
				I(out nSize);

				CCF eSeek2 = I(SeekOrigin.Begin, nPosition);

				return nSize;
			}
		}
#endregion

#region Open
		public bool IsOpen
		{
			get
			{
				return (m_nHandle != 0);
			}
		}
#endregion

#region Path
		public string FilePath
		{
			get
			{
				return m_sPath;
			}
		}
#endregion

#region Open mode
		public IYE Mode
		{
			get
			{
				return m_eMode;
			}
		}
#endregion
	}
}
