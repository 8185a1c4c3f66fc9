namespace A
{
    public interface EPH
    {
    }
}
