namespace A
{
    public interface UWH
    {
    }
}
