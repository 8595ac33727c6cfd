namespace Lie.Legacy.Documents
{
    /// <summary>
    /// Brings the html of a text bookmark into the form that is stored and compared.
    /// </summary>
    public static class HtmlHelper
    {
        /// <summary>
        /// Removes script blocks and the surrounding white space; blank html gives null.
        /// </summary>
        public static string SanitizeHtml(string html)
        {
            return Talsara.Tools.HtmlHelper.CleanOfScripts(html)?.Trim();
        }
    }
}
