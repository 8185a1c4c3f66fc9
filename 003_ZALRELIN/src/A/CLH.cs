namespace A
{
    public interface CLH
    {
    }
}
