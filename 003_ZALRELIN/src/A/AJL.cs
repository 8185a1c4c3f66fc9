namespace A
{
    public interface AJL
    {
    }
}
