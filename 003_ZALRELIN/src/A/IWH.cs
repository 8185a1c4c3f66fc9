namespace A
{
    public interface IWH
    {
    }
}
