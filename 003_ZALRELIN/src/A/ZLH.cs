namespace A
{
    public interface ZLH : TLH
    {
    }
}
