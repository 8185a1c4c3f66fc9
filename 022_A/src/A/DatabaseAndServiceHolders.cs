/*
 * Twelve sealed holder classes, each with a single internal static field named Value, let one
 * instance of a database, buffer, list, service or version object be shared by any code in the
 * assembly. Each field starts as null. Nothing here assigns, resets or locks a field, so every
 * reader sees whatever value was stored last.
 */
using System;
using System.Collections.Generic;
namespace A
{
    internal sealed class SqlParameterHolder
    {
        /// <summary>
        /// The element type comes from the System.Data.SQLite library, so whatever is stored here
        /// is a ready-made set of SQLite command parameters.
        /// </summary>
        internal static System.Data.SQLite.SQLiteParameter[] Value;
    }

    internal sealed class NativeBufferHolder
    {
        internal static INativeBuffer Value;
    }

    internal sealed class ByteArrayHolder
    {
        internal static byte[] Value;
    }

    internal sealed class RecordListHolder
    {
        internal static List<OLG> Value;
    }

    internal sealed class EntryListHolder
    {
        internal static List<LNG> Value;
    }

    internal sealed class ProgressReporterHolder
    {
        internal static IProgressReporter Value;
    }

    internal sealed class ServiceHolder
    {
        internal static TQK Value;
    }

    internal sealed class ManagerHolder
    {
        internal static IManagedBitmapData Value;
    }

    internal sealed class VersionHolder
    {
        internal static Version Value;
    }

    internal sealed class StringListHolder
    {
        internal static List<string> Value;
    }

    internal sealed class NativeItemDatabaseHolder
    {
        /// <summary>
        /// The field type is a COM interface, so a stored value is a runtime-callable wrapper over
        /// a native object, shared by every reader of this field.
        /// </summary>
        internal static INativeItemDatabase Value;
    }

    internal sealed class MediaItemHolder
    {
        internal static SMG Value;
    }
}
