namespace A
{
    public interface DLH
    {
    }
}
