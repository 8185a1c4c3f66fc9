namespace A
{
    public interface JEI
    {
    }
}
