namespace A
{
    public enum AKH
    {
        None = 0,
        I = 1,
        Reset = 2,
    }
}
