namespace A
{
    public interface XNH
    {
    }
}
