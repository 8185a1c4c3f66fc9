namespace A
{
    public interface IYH
    {
    }
}
