using System;
using System.Net;
using System.Text.RegularExpressions;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Plain text out of a note's HTML body.
    /// </summary>
    public static class NoteHelper
    {
        private static readonly Regex LineEnds = new Regex(@"<br\s*/?>|</div\s*>|</p\s*>", RegexOptions.IgnoreCase);
        private static readonly Regex Tags = new Regex(@"<[^>]*>");

        /// <summary>
        /// Drops the HTML tags (a line break or the end of a block becomes a new line) and
        /// decodes the entities; null stays null.
        /// </summary>
        public static void CutHTMLLables(ref string content)
        {
            if (string.IsNullOrEmpty(content))
                return;
            string text = LineEnds.Replace(content, "\n");
            text = Tags.Replace(text, string.Empty);
            content = WebUtility.HtmlDecode(text).Trim();
        }
    }
}
