namespace A
{
    public interface RYD
    {
    }
}
