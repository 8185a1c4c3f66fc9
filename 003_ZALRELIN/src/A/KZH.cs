namespace A
{
    public enum KZH
    {
        OB = 1,
        All = 2,
    }
}
