namespace DORLAVIO.Localization
{
    /// <summary>
    /// The program's display texts by id, under the name part 023's files use; the texts come
    /// from WUL.Localization.ML (part 022).
    /// </summary>
    public static class ML
    {
        public static string GetText(string id, string defaultText)
        {
            return WUL.Localization.ML.GetText(id, defaultText);
        }
    }
}
