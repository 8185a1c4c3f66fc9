namespace A
{
    public interface SVH
    {
    }
}
