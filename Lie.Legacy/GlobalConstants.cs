/*
 * Holds compile-time constants shared across the program: bookmark and image names, name prefixes
 * and format patterns for generated names, column indexes, width limits, number format strings and
 * marker texts. Because every member is const, the compiler copies its value into each place that
 * uses it, so any assembly that uses these constants must be recompiled after a value changes.
 */
namespace Lie.Legacy
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Several fields appear once per page, such as Page4 and Page5, or Page10 for the owner
        /// and LCA author contact fields. The names differ only in their suffix, so each page's
        /// copy has its own constant.
        /// </summary>
        public const string BookmarkDeclarationNumberPage4 = "IBUProp_Deklarationsnummer_Seite4";
        public const string BookmarkDeclarationNumberPage5 = "IBUProp_Deklarationsnummer_Seite5";
        public const string BookmarkDeclarationOwnerCity = "IBUProp_Deklarationsinhaber_PLZOrt";
        public const string BookmarkDeclarationOwnerCityPage10 = "IBUProp_Inhaber_Ort_Seite10";
        public const string BookmarkDeclarationOwnerCountryPage10 = "IBUProp_Inhaber_Land_Seite10";
        public const string BookmarkDeclarationOwnerEmailPage10 = "IBUProp_Inhaber_Mail_Seite10";
        public const string BookmarkDeclarationOwnerFaxPage10 = "IBUProp_Inhaber_Fax_Seite10";
        public const string BookmarkDeclarationOwnerNamePage10 = "IBUProp_Inhaber_Name_Seite10";
        public const string BookmarkDeclarationOwnerNamePage4 = "IBUProp_Deklarationsinhaber_klein_Seite4";
        public const string BookmarkDeclarationOwnerNamePage5 = "IBUProp_Deklarationsinhaber_klein_Seite5";
        public const string BookmarkDeclarationOwnerPage10 = "IBUProp_Inhaber_Seite10";
        public const string BookmarkDeclarationOwnerPhonePage10 = "IBUProp_Inhaber_Tel_Seite10";
        public const string BookmarkDeclarationOwnerStreet = "IBUProp_Deklarationsinhaber_Straße";
        public const string BookmarkDeclarationOwnerStreetPage10 = "IBUProp_Inhaber_Straße_Seite10";
        public const string BookmarkDeclarationOwnerWebPage10 = "IBUProp_Inhaber_Web_Seite10";
        public const string BookmarkEcoEpdNumberPage4 = "IBUProp_Econummer_Seite4";
        public const string BookmarkEcoEpdNumberTableRowPage4 = "IBUProp_Econummer_Tabellenzeile_Seite4";
        public const string BookmarkIssueDatePage4 = "IBUProp_Ausstellungsdatum_Seite4";
        public const string BookmarkIssueDatePage5 = "IBUProp_Ausstellungsdatum_Seite5";
        public const string BookmarkLcaAuthorCityPage10 = "IBUProp_Oekobilanzierer_Ort_Seite10";
        public const string BookmarkLcaAuthorCountryPage10 = "IBUProp_Oekobilanzierer_Land_Seite10";
        public const string BookmarkLcaAuthorEmailPage10 = "IBUProp_Oekobilanzierer_Mail_Seite10";
        public const string BookmarkLcaAuthorFaxPage10 = "IBUProp_Oekobilanzierer_Fax_Seite10";
        public const string BookmarkLcaAuthorNamePage10 = "IBUProp_Oekobilanzierer_Name_Seite10";
        public const string BookmarkLcaAuthorPage10 = "IBUProp_Oekobilanzierer_Seite10";
        public const string BookmarkLcaAuthorPhonePage10 = "IBUProp_Oekobilanzierer_Tel_Seite10";
        public const string BookmarkLcaAuthorStreetPage10 = "IBUProp_Oekobilanzierer_Straße_Seite10";
        public const string BookmarkLcaAuthorWebPage10 = "IBUProp_Oekobilanzierer_Web_Seite10";
        /// <summary>
        /// Unlike the patterns below, this prefix and BookmarkProductNameFooterPrefix have no
        /// placeholder.
        /// </summary>
        public const string BookmarkManufacturerNameFooterPrefix = "IBUProp_Hersteller_Fuss";
        public const string BookmarkManufacturerNamePage4 = "IBUProp_Hersteller_groß_Seite4";
        public const string BookmarkManufacturerNamePage5 = "IBUProp_Hersteller_groß_Seite5";
        public const string BookmarkMasterDocumentDate = "IBUProp_Datum_Masterdokument";
        /// <summary>
        /// Composite format pattern: string.Format(BookmarkNamePatternLcaTableHeading, "T1") yields
        /// "IBULCA_T1_HeadingAdd", and the Legend pattern yields "IBULCA_T1_Legend".
        /// </summary>
        public const string BookmarkNamePatternLcaTableHeading = "IBULCA_{0}_HeadingAdd";
        public const string BookmarkNamePatternLcaTableLegend = "IBULCA_{0}_Legend";
        /// <summary>
        /// Names built from the two patterns above start with this prefix, and so does
        /// BookmarkNamePrefixSystemBoundary. A test against this prefix alone therefore cannot tell
        /// a system boundary name from other LCA table names; that takes the longer prefix.
        /// </summary>
        public const string BookmarkNamePrefixLcaTable = "IBULCA_";
        public const string BookmarkNamePrefixSystemBoundary = "IBULCA_T0_";
        public const string BookmarkNameSignatureChairman = "IBUProp_Name_Vorstand_Seite5";
        public const string BookmarkNameSignatureInspector = "IBUProp_Name_Verifizierer_Seite5";
        public const string BookmarkNameSignaturePresident = "IBUProp_Name_Praesident_Seite5";
        /// <summary>
        /// All four template names here start with BookmarkPrefixTemplate.
        /// </summary>
        public const string BookmarkNameTemplateLcaHeading = "PCRTemplate_LCA_Heading";
        public const string BookmarkNameTemplateLcaProperty = "PCRTemplate_LCA_Property";
        public const string BookmarkNameTemplateLcaPropertyTable = "PCRTemplate_LCA_PropertyTable";
        public const string BookmarkNameTemplateLcaText = "PCRTemplate_LCA_Text";
        public const string BookmarkPCRDatePage5 = "IBUProp_Datum_PCR_Seite5";
        public const string BookmarkPCRTitlePage5 = "IBUProp_PCRTitel_Seite5";
        public const string BookmarkPrefixTemplate = "PCRTemplate_";
        public const string BookmarkProductNameFooterPrefix = "IBUProp_Produkt_Fuss";
        public const string BookmarkProductNamePage4 = "IBUProp_Produktname_Seite4";
        public const string BookmarkProductNamePage5 = "IBUProp_Produktname_Seite5";
        public const string BookmarkValidationDatePage4 = "IBUProp_Gültigkeit_Seite4";
        public const string BookmarkValidationDatePage5 = "IBUProp_Gültigkeit_Seite5";
        /// <summary>
        /// Zero-based indexes 0 to 3, one for each column; the four values are distinct.
        /// </summary>
        public const int ColumnIndexDataTemplate = 3;
        public const int ColumnIndexLongDescription = 1;
        public const int ColumnIndexShortDescription = 0;
        public const int ColumnIndexUnit = 2;
        public const string EpdEditorPropertyTableContentGridEngineeringProperty = "Bezeichnung";
        public const string EpdEditorPropertyTableContentGridUnit = "Einheit";
        public const string EpdEditorPropertyTableContentGridValue = "Wert";
        /// <summary>
        /// Doubles, unlike the int HTML widths below.
        /// </summary>
        public const double EpdEditorPropertyTableParamMinWidth = 40.0;
        public const double EpdEditorPropertyTableUnitMinWidth = 60.0;
        /// <summary>
        /// Composite format strings for string.Format: 3.14159 gives "3.14" and 12345 gives
        /// "1.23E+4". Without an explicit culture, the current culture sets the decimal separator,
        /// so under a German culture the first example gives "3,14".
        /// </summary>
        public const string FormatStringDecimal = "{0:0.00}";
        public const string FormatStringExponential = "{0:0.00E+0}";
        public const int HtmlFullWidth = 748;
        /// <summary>
        /// Integer division at compile time: 748 / 2 = 374. An odd full width is truncated, so 749
        /// would also give 374.
        /// </summary>
        public const int HtmlTextColumnWidth = HtmlFullWidth / 2;
        /// <summary>
        /// This sequence occurs inside ImageNameHeaderLogoPage5, after "Kopfzeile".
        /// </summary>
        public const string ImageControlSequenceVariableWidth = "_vw";
        public const string ImageNameDeclarationOwnerLogo = "EPDImage_Inhaber_der_Deklaration";
        public const string ImageNameHeaderLogoPage5 = "EPDImage_Logo_Kopfzeile_vw_Seite5";
        public const string ImageNameLcaLogo = "EPDImage_Ersteller_der_Ökobilanz";
        public const string ImageNameTitle = "EPDImage_Titel_groß";
        public const string ImageNameTitleSmall = "EPDImage_Titel_klein";
        public const int MAXIMAGEPIXEL = 1000000;
        public const double MinLcaTableDataCellWidth = 28.3392;
        /// <summary>
        /// The four marker texts are distinct, so any of them written into a cell can be matched
        /// back to exactly one constant.
        /// </summary>
        public const string StringForMissingLcaValue = "-";
        public const string StringForSystemBoundaryInUse = "X";
        public const string StringForSystemBoundaryNotInUse = "MND";
        public const string StringForSystemBoundaryNotRelevant = "MNR";
		public const string TAG_EPD_EDIT = "EPDEdit";
		public const string TAG_PCRLCA = "PCRLCA";
		public const int MaxCheckedItemsLcaSystemBoundaryTable = 21;

    }
}
