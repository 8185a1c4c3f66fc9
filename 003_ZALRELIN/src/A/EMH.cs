namespace A
{
    public interface EMH
    {
    }
}
