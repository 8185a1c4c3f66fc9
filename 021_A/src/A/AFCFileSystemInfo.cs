/*
 * Holds what is known about one device path. Names come from the path in the constructor, while
 * type, size, link count, link target and times come from a stat record parsed in NHB. That record
 * is either handed in by AFCFileService when it already has one, or fetched on the first read of a
 * loaded property, and then cached until DF refreshes it. Setting IZ also writes the modified time
 * to the device; the other setters only change the cached value.
 */
using System;

using System.IO;
using System.Globalization;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Tasks;
using ZALRELIN.Device;
using ZALRELIN.Utilities;

namespace A
{
	/// <summary>
	/// IOS/IPhone file class
	/// </summary>
	public class AFCFileSystemInfo : PJL, KJL, JJL, LJL, OJL
	{
#region Data
		protected AFCFileService I;
		
		protected string ct;

		private QYE m_eAttributes;

		private string m_sName;

		private string m_sShortName;

		private string m_sLinkTarget;
		private string m_sDisplayName;


		private long m_nSize;

		private DateTime m_dtCreated;

		private DateTime m_dtModified;

		private DateTime m_dtAccessed;

		/// <summary>
		/// Set once a load has been tried, even a failed one, so OHB does not stat again until DF.
		/// </summary>
		private bool m_bLoaded;
		
		/// <summary>
		/// Link count from the last st_nlink read.
		/// </summary>
		protected int da;

		private static Dictionary<string, int> s_pFileTypes;
#endregion

#region Constructor
		/// <summary>
		/// Main constructor
		/// </summary>
		public AFCFileSystemInfo(AFCFileService pDevice, string sPath)
		{
			this.I = pDevice;
			ct = sPath;
			m_sName = RPK.I(sPath);
			m_sShortName = RPK.CB(sPath);
			m_sDisplayName = HQK.Z(m_sShortName);
		}
#endregion

#region Information
		private void NHB()
		{
			TQK pInfo;
			if (I.DB(ct, out pInfo) == CCF.I)
			{
				NHB(pInfo);
			}
			m_bLoaded = true;
		}

		/// <summary>
		/// Parses a stat record; a null record is ignored and leaves m_bLoaded unchanged. st_size
		/// goes through long.Parse with the invariant culture, so a malformed size throws. The
		/// st_ifmt mapping matches AFCFileService.vs, and only S_IFLNK also reads LinkTarget.
		/// </summary>
		internal void NHB(TQK pInfo)
		{
			if (pInfo != null)
			{
				m_bLoaded = true;

				da = pInfo.EB("st_nlink", 0);

				string sSize = pInfo.GB("st_size", string.Empty);
				if (!String.IsNullOrEmpty(sSize))
				{
					m_nSize = long.Parse(sSize, CultureInfo.InvariantCulture);
				}

				string sType = pInfo.GB("st_ifmt", string.Empty);
				if (!String.IsNullOrEmpty(sType) && sType != null)
				{
					if (s_pFileTypes == null)
					{
						s_pFileTypes = new Dictionary<string, int>(8);
						s_pFileTypes.Add("S_IFLNK", 5);
						s_pFileTypes.Add("S_IFDIR", 0);
						s_pFileTypes.Add("S_IFREG", 1);
						s_pFileTypes.Add("S_IFSOCK", 7);
						s_pFileTypes.Add("S_IFIFO", 4);
						s_pFileTypes.Add("S_IFBLK", 2);
						s_pFileTypes.Add("S_IFCHR", 3);
						s_pFileTypes.Add("S_IFWHT", 6);
					}

					int nType;
					if (s_pFileTypes.TryGetValue(sType, out nType))
					{
						switch (nType)
						{
							case 0:
								m_eAttributes = QYE.AB;
								break;
							case 1:
								m_eAttributes = QYE.Z;
								break;
							case 2:
								m_eAttributes = QYE.BB;
								break;
							case 3:
								m_eAttributes = QYE.CB;
								break;
							case 4:
								m_eAttributes = QYE.DB;
								break;
							case 5:
								m_sLinkTarget = pInfo.GB("LinkTarget", string.Empty);
								m_eAttributes = QYE.EB;
								break;
							case 6:
								m_eAttributes = QYE.FB;
								break;
							case 7:
								m_eAttributes = QYE.GB;
								break;
						}
					}
				}

				// Times arrive in nanoseconds and are scaled to seconds before YNK.AB, e.g.
				// 1500000000000000000 becomes 1.5e9. A missing or non-numeric value leaves the
				// field as it was.
				string sWriteTime = pInfo.GB("st_birthtime", string.Empty);

				long nTimestamp;
				double nTime;
				if (Int64.TryParse(sWriteTime, NumberStyles.Integer, CultureInfo.InvariantCulture, out nTimestamp))  // nanoseconds
				{
					nTime = nTimestamp / 1e9; // to seconds
					m_dtCreated = YNK.AB(nTime);
				}

				string sWriteTime1 = pInfo.GB("st_mtime", string.Empty);
				if (Int64.TryParse(sWriteTime1, NumberStyles.Integer, CultureInfo.InvariantCulture, out nTimestamp))  // nanoseconds
				{
					nTime = nTimestamp / 1e9; // to seconds
					m_dtModified = YNK.AB(nTime);
				}

				string sWriteTime2 = pInfo.GB("st_atime", string.Empty);
				if (Int64.TryParse(sWriteTime2, NumberStyles.Integer, CultureInfo.InvariantCulture, out nTimestamp))  // nanoseconds
				{
					nTime = nTimestamp / 1e9; // to seconds
					m_dtAccessed = YNK.AB(nTime);
				}

				// Items that are not links, and links without a target, report their own path as
				// the target.
				if (String.IsNullOrEmpty(m_sLinkTarget))
				{
					m_sLinkTarget = ct;
				}
			}
		}

		protected void OHB()
		{
			if (!m_bLoaded)
			{
				NHB();
			}
		}
#endregion

#region Name
		public string BE
		{
			get
			{
				return m_sName;
			}
		}
#endregion

#region Full name
		public string SG
		{
			get
			{
				return ct;
			}
		}
#endregion

#region ShortName
		public string MB
		{
			get
			{
				return m_sShortName;
			}
		}
#endregion

#region ShortName
		public string NB
		{
			get
			{
				return m_sDisplayName;
			}
		}
#endregion

#region Created
		public DateTime HZ
		{
			get
			{
				OHB();
				return m_dtCreated;
			}
			set
			{
				m_dtCreated = value;
			}
		}		
#endregion
	
#region SyncDate
		public DateTime IZ
		{
			get
			{
				OHB();
				return m_dtModified;
			}

			set
			{
				m_dtModified = value;
				bool bSet = I.DB(ct, value);
			}
		}
#endregion

#region Accessed
		public DateTime JZ
		{
			get
			{
				OHB();
				return m_dtAccessed;
			}
			set
			{
				m_dtAccessed = value;
			}
		}
#endregion

#region Attributes
		/// <summary>
		/// Always Device and Offline, plus Directory for folders; the setter ignores its value.
		/// </summary>
		public FileAttributes OB
		{
			get
			{
				OHB();
				FileAttributes nAttributes = FileAttributes.Device | FileAttributes.Offline;
				if (m_eAttributes == QYE.AB)
				{
					nAttributes |= FileAttributes.Directory;
				}
				return nAttributes;
			}
			set
			{
				//  not supported
			}
		}
#endregion

#region Hidden
		public bool LZ
		{
			get
			{
				return true;
			}
		}
#endregion
#region Attributes
		public QYE UI
		{
			get
			{
				OHB();
				return m_eAttributes;
			}
		}
#endregion

#region Symlink target
		public string GZ
		{
			get
			{
				OHB();
				return m_sLinkTarget;
			}
		}
#endregion

#region Type
		/// <summary>
		/// Tests bits in the order Share, File, Product, so a value carrying several of these bits
		/// resolves to the first match.
		/// </summary>
		public NJL KZ
		{
			get
			{
				OHB();
				if ((m_eAttributes & QYE.AB) == QYE.AB)
				{
					return NJL.Share;
				}
				else if ((m_eAttributes & QYE.Z) == QYE.Z)
				{
					return NJL.File;
				}
				else if ((m_eAttributes & QYE.EB) == QYE.EB)
				{
					return NJL.Product;
				}
				return NJL.Unknown;
			}
		}
#endregion

#region Drive
		public RJL QE
		{
			get
			{
				return JNK.I;
			}
		}
#endregion

#region Exists
		/// <summary>
		/// Not cached: each read asks the service through FB, which may retry and reconnect.
		/// </summary>
		public bool FJ
		{
			get
			{
				return I.FB(ct);
			}
		}
#endregion

#region Refresh
		public void DF()
		{
			// refresh properties
			NHB();
		}
#endregion

#region DeletePhysical
		/// <summary>
		/// Removes the item through the service's vn.
		/// </summary>
		public void GF()
		{
			bool bDeleted = I.vn(ct);
		}
#endregion

#region Size
		public long GAB
		{
			get
			{
				OHB();
				return m_nSize;
			}
		}
#endregion

#region System
		public bool JAB
		{
			get
			{
				return false;
			}
		}
#endregion
#region Link
		/// <summary>
		/// A new FYE for the parent path, built on each read.
		/// </summary>
		public EJL IAB
		{
			get
			{
				return new FYE(I, RPK.AB(ct));
			}
		}
#endregion
#region PJL
        AJL PJL.IAB => IAB;
		#endregion
	}
}
