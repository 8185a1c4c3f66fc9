namespace A
{
    public enum VWH
    {
    }
}
