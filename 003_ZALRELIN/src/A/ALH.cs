namespace A
{
    public enum ALH
    {
        I = 0,
        XH = 1,
        UH = 2,
        fm = 3,
        fcb = 4,
        HF = 5,
        IF = 6,
        JF = 7,
        All = 8,
        Phone = 9,
        Email = 10,
        Im = 11,
        Address = 12,
        Organization = 13,
        Date = 14,
        Sip = 15,
    }
}
