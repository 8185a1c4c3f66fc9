namespace ZALRELIN.Control.SE
{
    /// <summary>
    /// Temporarily Must ensure following order as same as the one in Dialog
    /// </summary>
    public enum WipeListItem
    {
        WipeNote,
        WipeApp,
        WipeMedia,
        WipePhoto,
        WipePersonalData,
        WipeDocument,
        WipeFillBlankData,
        WipeBackup = WipeDocument, // the name SEControl gives this row
    }
}
