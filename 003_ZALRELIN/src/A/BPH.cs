namespace A
{
    public interface BPH
    {
    }
}
