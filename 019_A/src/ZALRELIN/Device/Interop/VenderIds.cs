namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// USB vendor ids of Android phone and tablet makers; a device whose vendor id is defined
    /// here is taken for an Android device.
    /// </summary>
    public enum AndroidVenderIds
    {
        Google = 0x18D1,
        Intel = 0x8087,
        HTC = 0x0BB4,
        Samsung = 0x04E8,
        Motorola = 0x22B8,
        LG = 0x1004,
        Huawei = 0x12D1,
        Acer = 0x0502,
        SonyEricsson = 0x0FCE,
        Foxconn = 0x0489,
        Dell = 0x413C,
        Nvidia = 0x0955,
        GarminAsus = 0x091E,
        Sharp = 0x04DD,
        ZTE = 0x19D2,
        Kyocera = 0x0482,
        Pantech = 0x10A9,
        Qualcomm = 0x05C6,
        NEC = 0x0409,
        Toshiba = 0x0930,
        Asus = 0x0B05,
        Philips = 0x0471,
        TexasInstruments = 0x0451,
        Gigabyte = 0x0414,
        Compal = 0x1219,
        Alcatel = 0x1BBB,
        LenovoMobile = 0x2006,
        Lenovo = 0x17EF,
        Vizio = 0xE040,
        Pegatron = 0x1D4D,
        Archos = 0x0E79,
        Fujitsu = 0x04C5,
        Quanta = 0x0408,
        Sony = 0x054C,
        Amazon = 0x1949,
        Coolpad = 0x1EBF,
        Oppo = 0x22D9,
        Xiaomi = 0x2717,
        MediaTek = 0x0E8D,
        Meizu = 0x2A45,
        Vivo = 0x2D95,
        OnePlus = 0x2A70,
        Hisense = 0x109B
    }

    /// <summary>
    /// USB vendor ids of Windows Phone makers.
    /// </summary>
    public enum WindowsPhoneVenderIds
    {
        Nokia = 0x0421,
        Microsoft = 0x045E,
        HTC = 0x0BB4,
        Samsung = 0x04E8,
        LG = 0x1004,
        Huawei = 0x12D1,
        ZTE = 0x19D2,
        Dell = 0x413C,
        Acer = 0x0502,
        Fujitsu = 0x04C5,
        Alcatel = 0x1BBB
    }

    /// <summary>
    /// USB vendor id of BlackBerry (Research In Motion).
    /// </summary>
    public enum BlackBerryVenderIds
    {
        BlackBerry = 0x0FCA
    }
}
