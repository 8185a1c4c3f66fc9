namespace A
{
    public enum ZKH
    {
        I = 0,
        DI = 1,
        FI = 2,
        EI = 3,
    }
}
