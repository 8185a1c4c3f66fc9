namespace A
{
    public enum PUK
    {
        data = 1,
    }
}
