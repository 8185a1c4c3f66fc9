namespace A
{
    public enum UFE
    {
        Medium = 1,
        Assets = 2,
    }
}
