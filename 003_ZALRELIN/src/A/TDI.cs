namespace A
{
    public interface TDI
    {
    }
}
