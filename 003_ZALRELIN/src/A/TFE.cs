namespace A
{
    public enum TFE
    {
    }
}
