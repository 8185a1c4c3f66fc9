namespace A
{
    public interface BLH
    {
    }
}
