namespace A
{
    public interface IContactCollection
    {
    }
}
