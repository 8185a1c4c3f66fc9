namespace A
{
    using System;
    using System.Collections.Generic;
    
    internal class VideoEntryList : ObjectKeyMediaList<VideoEntry, BDI> , DDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        
        private VideoFolderEntry folder;
        
        private System.Int64 lastId;
        
        public VideoEntryList(VideoFolderEntry I)
        {
            folder = I;
        }
        
        public BDI I(System.String I)
        {
            // The one-argument form uses the Photo category.
            return this.I(I, ZALRELIN.Device.MediaCategoryType.Photo);
        }
        
        public BDI I(System.String I, ZALRELIN.Device.MediaCategoryType Z)
        {
            // The item path is the folder's LB combined by RPK.AB with ZOK.AB of the given name;
            // ids count up from 1 per list.
            System.String path = RPK.AB(folder.LB, ZOK.AB(I));
            VideoEntry item = new VideoEntry(folder, ++(lastId), path, Z);
            // The storage type is copied from the folder when the item is created.
            item.JB = folder.JB;
            Add(item);
            return item;
        }
        
        protected override void OL(NWH I)
        {
            base.OL(I);
            JWH change = I.I;
            // Only these three change kinds lead to the call, and only while the folder's FAB
            // equals IWH.Default.
            if (((change == JWH.Delete) || 
                    ((change == JWH.Update) || (change == JWH.Insert))))
            {
                if ((folder.FAB == IWH.Default))
                {
                    folder.BAB();
                }
            }
        }
        
        void DDI.Clear()
        {
            base.Clear();
        }
        
        Boolean DDI.RN(BDI I)
        {
            return base.Remove(I);
        }
        
        void DDI.RemoveAt(Int32 I)
        {
            base.RemoveAt(I);
        }
        
        BDI DDI.get_SN(Int32 I)
        {
            return base[I];
        }
    }
}
