namespace A
{
    using System;
    using System.IO;

    public partial class HKJ
    {
        private IKJ header = new IKJ();
        private System.Collections.Generic.List<MKJ> pages;
        private System.Collections.Generic.List<int> freePages;
        private string filePath;

        public HKJ(string path)
        {
            this.pages = new System.Collections.Generic.List<MKJ>();
            this.freePages = new System.Collections.Generic.List<int>();
            this.filePath = path;
        }

        public bool I()
        {
            bool flag = true;
            if (!File.Exists(this.filePath))
            {
                return false;
            }
            byte[] bytes = MNJ.mg(this.filePath);
            if ((bytes == null) || (QPJ.I(bytes) <= 0))
            {
                return false;
            }
            byte[] destinationArray;
            // Cleaning works on a copy of the whole file, so the original bytes stay intact if a
            // page fails to parse partway through.
            bool cleaned = this.CleanPages(bytes, out destinationArray);
            if (cleaned && (destinationArray != null))
            {
                // The file is only rewritten when the cleaned copy is non-empty, so a failed clean
                // never truncates the database.
                if (QPJ.I(destinationArray) > 0)
                {
                    flag = this.WriteFile(this.filePath, destinationArray);
                }
            }
            return flag && cleaned;
        }

        private int FreePageCount()
        {
            return this.freePages.Count;
        }

        private bool SetFreePages(System.Collections.Generic.List<int> list)
        {
            bool flag = true;
            this.freePages = list;
            return flag;
        }

        /// <summary>
        /// Header parsing must succeed first because every page offset below is derived from the
        /// page size it fills in.
        /// </summary>
        private bool Analyze(byte[] data)
        {
            bool flag = true;
            flag = this.Z(data);
            if (flag)
            {
                flag = this.ParsePages(data);
            }
            return flag;
        }

        private bool WriteFile(string path, byte[] data)
        {
            bool flag = true;
            if (!File.Exists(path) || (QPJ.I(data) <= 0))
            {
                return false;
            }
            // The new bytes go to a file beside the original first; the original is deleted and
            // replaced only once they are all written, so a failed write leaves it intact.
            try
            {
                string temp = path + ".tmp";
                FileStream stream = new FileStream(temp, FileMode.Create);
                stream.Write(data, 0, (int)QPJ.I(data));
                stream.Close();
                File.Delete(path);
                File.Move(temp, path);
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x3138), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Clears the unallocated gap of every parsed page and splices the result back at the
        /// page's own offset in the copy.
        /// </summary>
        private bool CleanPages(byte[] data, out byte[] result)
        {
            bool flag = true;
            result = null;
            if (QPJ.I(data) <= 0)
            {
                return false;
            }
            try
            {
                result = PPJ.I((int) QPJ.I(data));
                Array.Copy(data, result, (int) QPJ.I(data));
                flag = this.Z(data);
                if (!flag)
                {
                    return false;
                }
                // Page one holds the file header, so the walk starts at byte offset pageSize and
                // the loop index starts at 1.
                uint offset = (uint) this.header.aj;
                byte[] pageBuffer = PPJ.I(this.header.aj);
                // Integer division drops a trailing partial page; with a 4096-byte page and a
                // 10000-byte file, two pages are read and the last 1808 bytes are left as they
                // are.
                int pageCount = ((int) QPJ.I(data)) / this.header.aj;
                for (int i = 1; i < pageCount; i++)
                {
                    Array.Copy(data, offset, pageBuffer, 0L, this.header.aj);
                    MKJ page;
                    if (this.ParsePage(offset, pageBuffer, out page) && (page != null))
                    {
                        byte[] cleaned = PPJ.I(this.header.aj);
                        if (this.BuildPageData(page, out cleaned) && ((cleaned != null) && (QPJ.I(cleaned) > 0)))
                        {
                            // page.I is the byte offset recorded by ParsePage, so the cleaned page
                            // lands exactly where it was read from.
                            Array.Copy(cleaned, 0L, result, (long)page.I, this.header.aj);
                        }
                    }
                    offset += (uint)this.header.aj;
                    // Pauses briefly per page; for a 1000-page file this adds about five seconds
                    // in total.
                    System.Threading.Thread.Sleep(5);
                }
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x3161), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Variant that also rebuilds the freelist pages and, per page, clears free blocks or
        /// resets the page, dumping each result to disk.
        /// </summary>
        private bool CleanAllPages(byte[] data, out byte[] result)
        {
            bool flag = true;
            result = null;
            if (QPJ.I(data) <= 0)
            {
                return false;
            }
            try
            {
                result = PPJ.I((int) QPJ.I(data));
                Array.Copy(data, result, (int) QPJ.I(data));
                flag = this.Z(data);
                if (!flag)
                {
                    return false;
                }
                byte[] freelistPages;
                if (this.BuildFreelistPages(data, out freelistPages) && (freelistPages != null))
                {
                    if (QPJ.I(freelistPages) > 0)
                    {
                        // Rebuilt freelist pages are written from page index 'an' onward, the same
                        // region BuildFreelistPages read them from.
                        Array.Copy(freelistPages, 0, result, this.header.an * this.header.aj, (int) QPJ.I(freelistPages));
                    }
                }
                uint offset = (uint) this.header.aj;
                byte[] pageBuffer = PPJ.I(this.header.aj);
                int pageCount = ((int) QPJ.I(data)) / this.header.aj;
                for (int i = 1; i < pageCount; i++)
                {
                    Array.Copy(data, offset, pageBuffer, 0L, this.header.aj);
                    MKJ page;
                    if (this.ParsePage(offset, pageBuffer, out page) && (page != null))
                    {
                        byte[] cleaned = PPJ.I(this.header.aj);
                        if (this.BuildCleanPageData(page, out cleaned) && (cleaned != null))
                        {
                            if (QPJ.I(cleaned) > 0)
                            {
                                Array.Copy(cleaned, 0L, result, (long)page.I, this.header.aj);
                                this.DumpPage(result, page.I.ToString() + WOJ.I(0x3188) + page.aq + WOJ.I(0x318D));
                            }
                        }
                    }
                    offset += (uint)this.header.aj;
                    System.Threading.Thread.Sleep(5);
                }
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x3161), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        private byte[] ClearUnallocatedArea(MKJ page)
        {
            // The unallocated area runs from the end of the cell pointer array (header size plus
            // two bytes per cell) up to the offset read from bytes 5-6. Example: an 8-byte header,
            // 3 cells and a start of 400 clears bytes 14 to 399.
            int index = page.ar + (page.Z * 2);
            Array.Clear(page.az, index, page.AB - index);
            return page.az;
        }

        private bool ClearFreeBlockRanges(MKJ page, out MKJ result)
        {
            bool flag = true;
            result = null;
            if (page.bb.Count <= 0)
            {
                return false;
            }
            result = page;
            // Each range is half-open: bytes from range.I up to but not including range.Z are
            // zeroed.
            foreach (KKJ range in result.bb)
            {
                Array.Clear(result.az, (int)range.I, range.Z - range.I);
                this.DumpPage(result.az, result.I.ToString());
            }
            return flag;
        }

        private bool DumpPage(byte[] data, string name)
        {
            bool flag = true;
            try
            {
                string path = Path.Combine(WOJ.I(0x3194), name);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                FileStream stream = new FileStream(path, FileMode.CreateNew);
                stream.Write(data, 0, (int)QPJ.I(data));
                stream.Close();
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x31BF), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Zeroes the header after its first byte, so the page-type byte survives, then sets byte 5
        /// to 0x10 and zeroes everything after the header.
        /// </summary>
        private bool ResetPage(MKJ page)
        {
            bool flag = true;
            for (int i = 1; i < page.ar; i++)
            {
                page.az[i] = 0;
            }
            page.az[5] = 0x10;
            Array.Clear(page.az, page.ar, this.header.aj - page.ar);
            return flag;
        }

        private bool ClearFreeBlocks(MKJ page, out MKJ result)
        {
            bool flag = true;
            result = null;
            try
            {
                // A first-free-block offset of zero means the page has no free-block chain, so
                // there is nothing to clear.
                if (page.au == 0)
                {
                    return false;
                }
                result = page;
                for (int i = 0; i < result.ba.Count; i++)
                {
                    // The second value of each block is the length read from the block's own bytes
                    // 2-3, so the block is cleared from its start for that many bytes.
                    Array.Clear(result.az, (int)result.ba[i].I, (int)result.ba[i].Z);
                }
            }
            catch (Exception exception)
            {
                flag = false;
                VPK.I(XOJ.I(WOJ.I(0x31EC), exception.Message), UPK.IB);
            }
            return flag;
        }

        private bool BuildPageData(MKJ page, out byte[] result)
        {
            bool flag = true;
            result = null;
            if ((page == null) || (QPJ.I(page.az) <= 0))
            {
                return false;
            }
            int length = (int) QPJ.I(page.az);
            result = PPJ.I(length);
            // With no cells, only the header bytes are copied and the rest of the result stays
            // zero, which blanks the whole body.
            if (page.Z > 0)
            {
                result = this.ClearUnallocatedArea(page);
            }
            else
            {
                for (int i = 0; i < page.ar; i++)
                {
                    result[i] = page.az[i];
                }
            }
            return flag;
        }

        private bool BuildCleanPageData(MKJ page, out byte[] result)
        {
            bool flag = true;
            result = null;
            if ((page == null) || (QPJ.I(page.az) <= 0))
            {
                return false;
            }
            try
            {
                // Pages whose aq flag is false are reset to an empty header instead of being
                // cleaned cell by cell.
                if (!page.aq)
                {
                    flag = this.ResetPage(page);
                    if (flag)
                    {
                        result = PPJ.I(this.header.aj);
                        Array.Copy(page.az, 0, result, 0, (int) QPJ.I(page.az));
                        return flag;
                    }
                }
                int length = (int) QPJ.I(page.az);
                result = PPJ.I(length);
                if (page.Z <= 0)
                {
                    for (int i = 0; i < page.ar; i++)
                    {
                        result[i] = page.az[i];
                    }
                }
                else
                {
                    MKJ withoutFreeBlocks;
                    // Both clearing steps return null when they have nothing to do, so each falls
                    // back to the page from the step before.
                    this.ClearFreeBlocks(page, out withoutFreeBlocks);
                    MKJ source;
                    if (withoutFreeBlocks != null)
                    {
                        source = withoutFreeBlocks;
                    }
                    else
                    {
                        source = page;
                    }
                    MKJ withoutRanges;
                    this.ClearFreeBlockRanges(source, out withoutRanges);
                    MKJ target = source;
                    if (withoutRanges != null)
                    {
                        target = withoutRanges;
                    }
                    // The result is always one full page long even if az is shorter, so the copy
                    // back into the file covers the whole page.
                    result = PPJ.I(this.header.aj);
                    Array.Copy(target.az, 0, result, 0, (int) QPJ.I(target.az));
                }
            }
            catch (Exception exception)
            {
                flag = false;
                VPK.I(XOJ.I(WOJ.I(0x321F), exception.Message), UPK.IB);
            }
            return flag;
        }

        private bool BuildFreelistPages(byte[] data, out byte[] result)
        {
            bool flag = true;
            result = null;
            int index = 0;
            try
            {
                if ((this.header.ao <= 0) || (this.header.an <= 0) || (this.header.aj <= 0))
                {
                    return false;
                }
                byte[] destinationArray = PPJ.I(this.header.ao * this.header.aj);
                int sourceIndex = this.header.an * this.header.aj;
                int destinationIndex = 0;
                byte[] page = PPJ.I(this.header.aj);
                for (index = 0; index < this.header.ao; index++)
                {
                    Array.Clear(page, 0, this.header.aj);
                    // Stops early when fewer than pageSize bytes are left, so the result may hold
                    // fewer pages than the header count.
                    if ((((int) QPJ.I(data)) - sourceIndex) < this.header.aj)
                    {
                        break;
                    }
                    // Each rebuilt page keeps only its first source byte; the rest is zeroed and
                    // byte 5 is set to 0x10.
                    page[0] = data[sourceIndex];
                    page[5] = 0x10;
                    page.CopyTo(destinationArray, destinationIndex);
                    destinationIndex += this.header.aj;
                    sourceIndex += this.header.aj;
                }
                // The result is trimmed to the pages actually built; 'index' holds the count
                // reached when the loop ended.
                result = PPJ.I(index * this.header.aj);
                Array.Copy(destinationArray, 0, result, 0, index * this.header.aj);
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x3250), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        private bool ParsePages(byte[] data)
        {
            bool flag = true;
            if (this.header.aj <= 0)
            {
                return false;
            }
            try
            {
                this.freePages = this.ReadFreePages(this.filePath);
                this.pages.Clear();
                uint offset = (uint)this.header.aj;
                byte[] pageBuffer = PPJ.I(this.header.aj);
                int pageCount = ((int) QPJ.I(data)) / this.header.aj;
                for (int i = 1; i < pageCount; i++)
                {
                    Array.Copy(data, offset, pageBuffer, 0L, this.header.aj);
                    MKJ page;
                    if (this.ParsePage(offset, pageBuffer, out page))
                    {
                        this.pages.Add(page);
                    }
                    offset += (uint)this.header.aj;
                    System.Threading.Thread.Sleep(5);
                }
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x32B0), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        private bool ParsePage(uint offset, byte[] data, out MKJ page)
        {
            bool flag = true;
            page = new MKJ();
            try
            {
                page.I = offset;
                // Page type bytes 13, 5, 10 and 2 are the SQLite b-tree page kinds; any other byte
                // makes the page unparseable and it is skipped.
                switch (data[0])
                {
                    case 13:
                        page.at = JKJ.I;
                        break;

                    case 5:
                        page.at = JKJ.Z;
                        break;

                    case 10:
                        page.at = JKJ.AB;
                        break;

                    case 2:
                        page.at = JKJ.BB;
                        break;

                    default:
                        flag = false;
                        break;
                }
                if (!flag)
                {
                    return false;
                }
                page.az = PPJ.I(this.header.aj);
                // The original bytes are kept in az before the header fields are byte-swapped in
                // place in 'data', which is a scratch buffer.
                Array.Copy(data, page.az, (int) QPJ.I(data));
                // SQLite stores header integers big-endian, so each field is reversed before being
                // read with BitConverter.
                this.ReverseBytes(data, 1, 2);
                page.au = BitConverter.ToUInt16(data, 1);
                this.ReverseBytes(data, 3, 2);
                page.Z = BitConverter.ToUInt16(data, 3);
                this.ReverseBytes(data, 5, 2);
                page.AB = BitConverter.ToUInt16(data, 5);
                page.av = data[7];
                int itemCount = 0;
                if (page.Z > 0)
                {
                    LKJ block;
                    if (page.au != 0)
                    {
                        System.Collections.Generic.HashSet<ushort> visited = new System.Collections.Generic.HashSet<ushort>();
                        // Walks the free-block chain, where each block's first two bytes give the
                        // offset of the next block and zero ends the chain.
                        for (ushort j = page.au; j != 0; j = BitConverter.ToUInt16(data, j))
                        {
                            // Stops on a block that runs past the page or on an offset seen
                            // before, so a looped or corrupt chain cannot spin forever.
                            if (((j + 4) > data.Length) || !visited.Add(j))
                            {
                                return false;
                            }
                            block = new LKJ();
                            // The next-pointer is swapped in place here so the loop step can read
                            // it as little-endian; the size is swapped for the same reason.
                            this.ReverseBytes(data, j, 2);
                            this.ReverseBytes(data, j + 2, 2);
                            block.Z = BitConverter.ToUInt16(data, j + 2);
                            block.I = j;
                            page.ba.Add(block);
                        }
                    }
                    // Leaf pages (13 and 10) have an 8-byte header; interior pages carry a 4-byte
                    // right-child pointer and use 12 bytes.
                    if ((page.at == JKJ.I) || (page.at == JKJ.AB))
                    {
                        page.ar = 8;
                    }
                    else
                    {
                        this.ReverseBytes(data, 8, 4);
                        page.aw = BitConverter.ToUInt32(data, 8);
                        if (page.aq)
                        {
                            this.freePages.Add((int) page.aw);
                        }
                        page.ar = 12;
                    }
                    int cellAreaSize = page.AB - page.ar;
                    int length = cellAreaSize / 2;
                    if (length <= 0)
                    {
                        length = page.Z;
                    }
                    ushort[] cellOffsets = XPJ.I(length);
                    int maxCells = page.Z;
                    if (maxCells < length)
                    {
                        maxCells = length;
                    }
                    for (itemCount = 0; itemCount < maxCells; itemCount++)
                    {
                        this.ReverseBytes(data, page.ar + (itemCount * 2), 2);
                        ushort cellOffset = BitConverter.ToUInt16(data, page.ar + (itemCount * 2));
                        // A zero or out-of-page pointer ends the scan, so a damaged pointer array
                        // is read only up to its last valid entry.
                        if ((cellOffset == 0) || (cellOffset > this.header.aj))
                        {
                            break;
                        }
                        cellOffsets[itemCount] = cellOffset;
                    }
                    page.ax = XPJ.I(page.Z);
                    Array.Copy(cellOffsets, page.ax, (int) page.Z);
                    // Records whether the cell pointers run in ascending order by comparing the
                    // first and last entries only.
                    if (page.ax[0] > page.ax[(int) WPJ.I(page.ax) - 1])
                    {
                        page.ay = false;
                    }
                    else
                    {
                        page.ay = true;
                    }
                    page.bb.Clear();
                }
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x32CB), exception.Message), UPK.IB);
                flag = false;
            }
            return flag;
        }

        private bool IsFreePage(uint offset)
        {
            bool flag = false;
            foreach (ushort num in this.freePages)
            {
                if (offset == (num * this.header.aj))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        private KKJ FindRange(ushort[] values, ushort key)
        {
            KKJ range = new KKJ();
            if (((values != null) && (((int) WPJ.I(values)) > 0)) && (key > 0))
            {
                // Starts halfway and halves toward either end; once the direction reverses it
                // settles on the previous index. The result always has I <= Z.
                int index = ((int) WPJ.I(values)) / 2;
                ushort current = 0;
                int previous = -1;
                bool movedLeft = false;
                bool movedRight = false;
                while ((index != (WPJ.I(values) - 1)) && (index != 0))
                {
                    current = values[index];
                    if (current > key)
                    {
                        previous = index;
                        index /= 2;
                        movedLeft = true;
                        if (movedRight)
                        {
                            index = previous;
                            break;
                        }
                    }
                    else
                    {
                        previous = index;
                        index = (((int) WPJ.I(values)) + index) / 2;
                        movedRight = true;
                        if (movedLeft)
                        {
                            index = previous;
                            break;
                        }
                    }
                }
                if (values[index] > key)
                {
                    range.I = key;
                    range.Z = values[index];
                    return range;
                }
                range.I = values[index];
                range.Z = key;
            }
            return range;
        }

        private bool ReverseBytes(byte[] data, int start, int count)
        {
            bool flag = true;
            try
            {
                // Only empty arrays and negative or zero arguments are rejected here; an
                // out-of-range span throws inside and is logged, then false is returned.
                int length = (int) QPJ.I(data);
                if ((length <= 0) || ((start < 0) || (count <= 0)))
                {
                    return false;
                }
                Array.Reverse(data, start, count);
            }
            catch (Exception exception)
            {
                flag = false;
                VPK.I(XOJ.I(WOJ.I(0x32F8), exception.Message), UPK.IB);
            }
            return flag;
        }

        private System.Collections.Generic.List<int> ReadFreePages(string path)
        {
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            try
            {
                System.Data.SQLite.SQLiteConnection conn;
                if (MNJ.I(path, out conn))
                {
                    // Values from the query are read as 16-bit and stored as ints; IsFreePage
                    // compares them times the page size against a byte offset.
                    short num = 0;
                    string cmdText = WOJ.I(0x3331);
                    using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(cmdText, conn))
                    {
                        using (System.Data.SQLite.SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    num = reader.GetInt16(0);
                                    list.Add(num);
                                }
                            }
                            reader.Close();
                        }
                    }
                    MNJ.I(conn);
                }
            }
            catch (Exception exception)
            {
                VPK.I(XOJ.I(WOJ.I(0x339E), exception.Message), UPK.IB);
            }
            return list;
        }
    }
}
