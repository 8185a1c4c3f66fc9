namespace A
{
    public interface ZMH
    {
    }
}
