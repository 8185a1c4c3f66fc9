namespace A
{
    public interface MEI
    {
    }
}
