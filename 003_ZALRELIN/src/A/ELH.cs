namespace A
{
    public interface ELH
    {
    }
}
