namespace ZALRELIN.Device
{
    public interface IContactGroup
    {
        string Name { get; set; }
        int Id { get; }
        string AccountName { get; set; }
        string AccountType { get; set; }
    }
}
