namespace A
{
    public interface RJL
    {
    }
}
