/*
 * Shared constants: a document protection key, plus a custom document property name and its fixed
 * value.
 */
namespace VeldaZo
{
    public static class Globals
    {
        public const string DOCUMENT_PROTECTION_KEY = "<document-protection-key>";
        public const string DOCUMENT_CUSTOM_PROPERTY = "BratavikDocumentTag";
        public const string DOCUMENT_CUSTOM_PROPERTY_VALUE = "{E3AD69D1-E5B2-44CB-9D1E-BC6E929311BF}";
    }
}
