namespace A
{
    public enum NJL
    {
        Unknown = 0,
        I = 1,
        File = 2,
        Directory = 3,
        ZD = 4,
        Share = 5,
        Product = 6,
    }
}
