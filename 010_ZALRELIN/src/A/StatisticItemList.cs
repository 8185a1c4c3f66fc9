namespace A
{
    using System.Collections.Generic;
    
    internal class StatisticItemList : System.Collections.Generic.List<TEI> , REI, System.Collections.ICollection, System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<TEI>
    {
        /// <summary>空的会话统计</summary>
        private static readonly StatItem emptyItem = new StatItem();

        /// <summary>查找某项数据</summary>
        public TEI I(GFI I)
        {
            // Scans in list order, so with duplicate keys the earliest item wins; an empty list
            // returns null at once.
            System.Collections.Generic.IEnumerator<TEI> enumerator = ((System.Collections.Generic.IEnumerable<TEI>)(this)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    TEI item = ((TEI)(enumerator.Current));
                    if ((item.EB == I))
                    {
                        return item;
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }
        
        /// <summary>是否包含指定的某项数据</summary>
        public System.Boolean Z(GFI I)
        {
            // Same scan as I, returning true at the first match and false when the list ends
            // without one.
            System.Collections.Generic.IEnumerator<TEI> enumerator = ((System.Collections.Generic.IEnumerable<TEI>)(this)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    TEI item = ((TEI)(enumerator.Current));
                    if ((item.EB == I))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            return false;
        }

        public TEI AB(GFI I)
        {
            System.Collections.Generic.IEnumerator<TEI> enumerator = ((System.Collections.Generic.IEnumerable<TEI>)(this)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    TEI item = ((TEI)(enumerator.Current));
                    if ((item.EB == I))
                    {
                        return item;
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            // Reached only when no item has the key, including when the list is empty.
            return StatisticItemList.emptyItem;
        }
    }
}
