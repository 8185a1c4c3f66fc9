namespace A
{
    public enum ZJH
    {
        None = 0,
        I = 1,
        Phone = 2,
        Card = 3,
    }
}
