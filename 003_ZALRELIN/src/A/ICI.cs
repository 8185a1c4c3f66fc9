using ZALRELIN.Device;

namespace A
{
    public interface ICI
    {
        JCI I(object id, object referenceId);
        JCI QL(object key);
        bool QN(JCI item);
        void Clear();
        bool RN(JCI item);
        void RemoveAt(int index);
        JCI this[int index] { get; }
        JCI get_SN(int index);
        bool SL(object aId);
    }
}
