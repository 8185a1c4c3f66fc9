using System.Runtime.CompilerServices;

namespace A
{
    /// <summary>
    /// The photos of an album: found by id, removed one by one or all at once.
    /// </summary>
    public interface SDI
    {
        MDI OD(object id);

        void Clear();

        bool RN(MDI item);

        void RemoveAt(int index);

        [IndexerName("SN")]
        MDI this[int index] { get; }
    }
}
