namespace A
{
    public interface WAI
    {
    }
}
