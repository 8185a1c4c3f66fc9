/*
 * Integer label codes for contact fields: dates, email, postal, SIP, telephone and web site. Each
 * enum fixes some values explicitly and lets C# number the members that follow.
 */
namespace ZALRELIN.Device.Symbian
{
    enum DateLabels : int
    {
        BirthDay = 9,
        Anniversary = 19
    }

    enum EmailLabels : int
    {
        General = 0x103,
        Home,
        Work,
    }

    enum PostalLabels : int
    {
        General = 0x100,
        Business,
        Private
    }

    enum SipLabels : int
    {
        PTT = 0x120,
        Sip,
        SWIS = 0x130,
    }

    enum TelephoneLabels : int
    {
        Home = 0x21,
        /// <summary>
        /// Members without a value count up from the one before, so Work is 0x22, Data 0x25,
        /// WorkMobile 0x42 and WorkVoip 0x72.
        /// </summary>
        Work,
        Mobile = 0x40,
        Telephone = 0x20,
        Car = 0x24,
        Data,
        Preferred = 0x23,
        Pager = 0x30,
        HomeMobile = 0x41,
        WorkMobile,
        Fax = 0x50,
        HomeFax,
        WorkFax,
        Video = 0x60,
        HomeVideo,
        WorkVideo,
        Voip = 0x70,
        HomeVoip,
        WorkVoip
    }

    enum WebSiteLabels : int
    {
        General = 0x110,
        Home,
        Work
    }

}
