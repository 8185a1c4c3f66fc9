namespace A
{
    public interface IVideoItem
    {
    }
}
