namespace A
{
    public interface JYH
    {
    }
}
