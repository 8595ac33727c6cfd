// Stand-in helper for SpiceLogic's editor services: the plain text of markup and the elements open at a position in it.
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace SpiceLogic.HtmlEditorControl.Domain.Services
{
    internal static class HtmlText
    {
        private static readonly Regex Tag = new Regex("<[^>]*>");
        private static readonly Regex TagParts = new Regex(@"^<(/?)([a-zA-Z][a-zA-Z0-9]*)[^>]*?(/?)>$");

        /// <summary>
        /// The markup without its tags and with its entities decoded (an entity counts as one character).
        /// </summary>
        internal static string ToPlainText(string markup)
        {
            return WebUtility.HtmlDecode(Tag.Replace(markup ?? string.Empty, string.Empty));
        }

        /// <summary>
        /// The names (lower case) of the elements opened and not yet closed before the position, outermost first.
        /// </summary>
        internal static List<string> OpenElementsAt(string markup, int position)
        {
            var open = new List<string>();
            foreach (Match tag in Tag.Matches(markup.Substring(0, position)))
            {
                var parts = TagParts.Match(tag.Value);
                if (!parts.Success || parts.Groups[3].Value == "/")
                {
                    continue;
                }

                var name = parts.Groups[2].Value.ToLowerInvariant();
                if (parts.Groups[1].Value == "/")
                {
                    var index = open.LastIndexOf(name);
                    if (index >= 0)
                    {
                        open.RemoveAt(index);
                    }
                }
                else
                {
                    open.Add(name);
                }
            }
            return open;
        }
    }
}
