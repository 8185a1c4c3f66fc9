namespace A
{
    public interface BMH : MobileDevice.ILabeledField
    {
    }
}
