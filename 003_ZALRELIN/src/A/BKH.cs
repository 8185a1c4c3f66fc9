namespace A
{
    public enum BKH
    {
        None = 0,
        I = 1,
    }
}
