namespace A
{
    public interface LYH
    {
    }
}
