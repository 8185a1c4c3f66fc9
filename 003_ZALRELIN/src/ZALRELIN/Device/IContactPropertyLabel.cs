namespace ZALRELIN.Device
{
    public interface IContactPropertyLabel
    {
        int Id { get; }
        PropertyLabelType LabelType { get; }
        PropertyLabelKind Kind { get; }
        string LabelName { get; }
        string Name { get; }
    }
}
