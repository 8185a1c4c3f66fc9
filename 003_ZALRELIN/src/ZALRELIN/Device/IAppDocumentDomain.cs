namespace ZALRELIN.Device
{
    /// <summary>
    /// Defines an app document domain.
    /// </summary>
    public interface IAppDocumentDomain : IAppDocumentItem
    {
        /// <summary>
        /// Gets the domain name of this item.
        /// </summary>
        string DomainName { get; }
    }
}
