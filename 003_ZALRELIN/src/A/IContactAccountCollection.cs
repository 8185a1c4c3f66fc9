namespace A
{
    public interface IContactAccountCollection
    {
    }
}
