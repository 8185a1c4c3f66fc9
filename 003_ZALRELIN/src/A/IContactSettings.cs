namespace A
{
    public interface IContactSettings
    {
    }
}
