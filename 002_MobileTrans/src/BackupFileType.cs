/*
 * Labels backup sources with enum members whose DescriptionAttribute strings can be read through
 * System.ComponentModel reflection.
 */
using System.ComponentModel;

namespace MobileTrans
{
    public enum BackupFileType
    {
        [DescriptionAttribute("INF_TransBackup")]
        SyroMex,
        [DescriptionAttribute("INF_BlackBerryBackup")]
        BlackBerry,
        [DescriptionAttribute("INF_iTunesBackup")]
        iTunesBackup,
		[DescriptionAttribute("iTunesMusic")]
		iTunesMusic,
		[DescriptionAttribute("MobileGo")]
		MobileGo,        
	}
}
