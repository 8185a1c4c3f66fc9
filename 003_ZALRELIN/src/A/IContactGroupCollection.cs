namespace A
{
    public interface IContactGroupCollection
    {
    }
}
