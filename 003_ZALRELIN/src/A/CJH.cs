namespace A
{
    public enum CJH
    {
        None = 0,
        Normal = 1,
        Phone = 2,
        Card = 3,
        Unknown = 4,
        Touch = 5,
        Noise = 6,
        Virtual = 7,
        Triad = 8,
        Sms = 9,
    }
}
