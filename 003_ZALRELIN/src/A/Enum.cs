/*
 * Declares the shared contracts and enums of namespace A. IEntryCollection is a non-generic
 * collection of IEntry items, reached by index or by key. The item interfaces each combine
 * short-named base interfaces with one or more typed properties. StaticHolder keeps one
 * process-wide RYJ reference.
 */
namespace A
{
    public interface IEntryCollection : System.Collections.ICollection, System.Collections.IEnumerable
    {
        bool Contains(IEntry entry);

        void Clear();

        void Remove(IEntry entry);

        void RemoveAt(int index);

        IEntry Find(string key);

        IEntry this[int index] { get; }
    }

    public enum EntryKind
    {
        Primary,
        Secondary
    }

    internal sealed class StaticHolder
    {
        /// <summary>
        /// The field has no initializer, so it reads null until some code assigns it, and every
        /// caller shares that one value.
        /// </summary>
        internal static RYJ Instance;
    }

    public interface IMeasuredItem : YIH, BJH, DNH, XIH, WIH, XVD, YJK
    {
        double Value { get; }
    }

    public enum ItemState
    {
        /// <summary>
        /// Unknown takes -1, so First starts at 0, which makes First, not Unknown, the value of
        /// default(ItemState).
        /// </summary>
        Unknown = -1,
        First,
        Second,
        Third
    }

    public enum ItemSource
    {
        /// <summary>
        /// None sits at 0, so an unset ItemSource reads as None.
        /// </summary>
        None,
        Preset,
        User,
        Other
    }

    public interface ITextItem : TLH, System.ICloneable, ANH, XVD
    {
        string Text { get; set; }
    }

    public enum ItemLevel
    {
        /// <summary>
        /// Numbering starts at 1, so default(ItemLevel), which is 0, matches no named member.
        /// </summary>
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4
    }

    public interface IEntry : CNH
    {
        string Key { get; }
    }

    public interface ISettingsItem : UJK, QJK, TJK
    {
        int FirstValue { get; set; }

        int SecondValue { get; set; }

        string FirstText { get; set; }

        string SecondText { get; set; }

        string ThirdText { get; set; }

        bool FirstFlag { get; set; }

        bool SecondFlag { get; set; }
    }
}
