namespace A
{
    /// <summary>
    /// A contact field whose values carry a label (the twin of
    /// ZALRELIN.Device.INamedPropertyList): I adds a value by label name or label id.
    /// </summary>
    public interface TZH<T> : RZH<T>
    {
        T I(string name);

        T I(int labelId);
    }
}
