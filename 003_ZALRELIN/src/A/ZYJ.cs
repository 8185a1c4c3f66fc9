namespace A
{
    public interface ZYJ
    {
    }
}
