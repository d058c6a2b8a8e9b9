/*
 * Holds the string names used to write XAML flow content. These are the WPF presentation
 * namespace, element names such as FlowDocument, Paragraph, List and Hyperlink, and attribute
 * names for fonts, colors and text decorations. It also holds fixed values for those attributes.
 * Font-size steps run from 22pt down to 10pt. Unordered lists map to Disc and ordered lists to
 * Decimal.
 */
namespace CymeNia.Wpf.HtmlParsing
{
    internal static class XamlSchema
    {
        /// <summary>
        /// The standard WPF presentation XML namespace, under which elements such as Paragraph and
        /// Run resolve to WPF types.
        /// </summary>
        public const string Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public const string FlowDocument = "FlowDocument";
        public const string Run = "Run";
        public const string Span = "Span";
        public const string Hyperlink = "Hyperlink";
        public const string HyperlinkNavigateUri = "NavigateUri";
        public const string HyperlinkTargetName = "TargetName";
        public const string Section = "Section";
        public const string LineBreak = "LineBreak";
        public const string Paragraph = "Paragraph";
        public const string List = "List";
        public const string ListItem = "ListItem";
        /// <summary>
        /// XAML spells these elements with a capital "UI", even though the constant names use "Ui".
        /// </summary>
        public const string InlineUiContainer = "InlineUIContainer";
        public const string BlockUiContainer = "BlockUIContainer";
        public const string FontFamily = "FontFamily";
        public const string FontWeight = "FontWeight";
        public const string FontStyle = "FontStyle";
        public const string FontSize = "FontSize";
        /// <summary>
        /// Six sizes, stepping by 2pt except between Medium at 16pt and Small at 12pt, where the
        /// gap is 4pt.
        /// </summary>
        public const string FontSizeXxLarge = "22pt";
        public const string FontSizeXLarge = "20pt";
        public const string FontSizeLarge = "18pt";
        public const string FontSizeMedium = "16pt";
        public const string FontSizeSmall = "12pt";
        public const string FontSizeXSmall = "10pt";
        public const string Background = "Background";
        public const string Foreground = "Foreground";
        public const string TextDecorations = "TextDecorations";
        public const string Underline = "Underline";
        public const string Bold = "Bold";
        public const string Italic = "Italic";
        public const string ListStyleTypeUnordered = "Disc";
        public const string ListStyleTypeOrdered = "Decimal";
        /// <summary>
        /// MarkerStyle is the List attribute, and the values below are the names that the WPF
        /// TextMarkerStyle enumeration accepts.
        /// </summary>
        public const string ListMarkerStyle = "MarkerStyle";
        public const string MarkerStyleNone = "None";
        public const string MarkerStyleDecimal = "Decimal";
        public const string MarkerStyleDisc = "Disc";
        public const string MarkerStyleCircle = "Circle";
        public const string MarkerStyleSquare = "Square";
        public const string MarkerStyleBox = "Box";
        public const string MarkerStyleLowerLatin = "LowerLatin";
        public const string MarkerStyleUpperLatin = "UpperLatin";
        public const string MarkerStyleLowerRoman = "LowerRoman";
        public const string MarkerStyleUpperRoman = "UpperRoman";
    }
}
