namespace A
{
    public enum OZH
    {
        All = 1,
        RC = 2,
    }
}
