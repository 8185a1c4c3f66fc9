/*
 * Enums for the fill pattern used when overwriting data, for the file service variant, and for
 * media kinds, which are declared in a second namespace.
 */
using System.IO;
using ZALRELIN.Device.BELVORIA.COM;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.BELVORIA
{
    #region Structure

    public enum FillDataType
    {
        Zero = 0,
        One = 1,
        File = 2,
        Rand = 3
    }
    public enum AFCTYPE
    {
        AFC = 0x00,
        AFC2 = 0x01,
    }

    #endregion
}

namespace ZALRELIN.Device.BELVORIA.COM
{
    /// <summary>
    /// Not every value is a single bit: VideoPodcast (0x06) is Movie|Podcast and TVShowEx (0x60) is
    /// MusicVideo|TVShow, so match these combined kinds by equality.
    /// </summary>
    public enum MediaType
    {  
        All    =  0x0,    
	    Music  =  0x1,
	    Movie  =  0x2,
        Podcast  = 0x4, 
	    VideoPodcast  = 0x06,
        Audiobook  =  0x8,
        MusicVideo  =  0x20,
        TVShow =  0x40,
        TVShowEx  =  0x60,
        Unknown  =  0x2004 ,
        VideoPodcastEx  =  0x2006 ,
        Unknown1  =  0x202001,
        Epub = 0x400000 ,   
        PDF  = 0x800000, 
        Ringtones  =  0x4000,
    };	
}
