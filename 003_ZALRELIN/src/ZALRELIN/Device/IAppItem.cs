/*
 * Read-write app description: display name, the Indentifier string and a path.
 */
namespace ZALRELIN.Device
{
    public interface IAppItem
    {
        string DisplayName
        {
            get;set;
        }
        
        string Indentifier
        {
            get;set;
        }
        
        string Path
        {
            get;set;
        }

    }
}
