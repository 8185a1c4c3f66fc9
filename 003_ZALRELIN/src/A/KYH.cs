namespace A
{
    public enum KYH
    {
        I = 0,
        Z = 1,
    }
}
