/*
 * Maps readable icon names to one-character strings that only show as icons when set in the font
 * their class belongs to. Callers read a static property and put its text in a control that uses
 * that font. Every value in CymeNiaFontSymbols is a printable ASCII character, so under any other
 * font it appears as a digit, letter or punctuation mark.
 */
namespace CymeNia.Resources.Symbols
{
    /// <summary>
    /// No two properties share a character. The characters 0x24 to 0x26, 0x29 to 0x2F, 0x3D to 0x40
    /// and 0x5B to 0x60 are not used here. A new entry that reuses a taken character would draw the
    /// same glyph as the existing one.
    /// </summary>
    public sealed class CymeNiaFontSymbols
    {
        /// <summary>
        /// Each property returns a string literal, so repeated reads yield the same interned string
        /// rather than a new allocation.
        /// </summary>
        public static string Clear => "\u0038";
        public static string Xlsx => "\u0039";
        public static string Pdf => "\u003A";
        public static string Loading => "\u0041";
        public static string Maximize => "\u0042";
        public static string Microphone => "\u0043";
        public static string Minimize => "\u0044";
        public static string PlaceFinger => "\u0045";
        public static string Print => "\u0046";
        public static string RestoreDown => "\u0047";
        public static string Settings => "\u0048";
        public static string Add => "\u0049";
        public static string SyncError => "\u004A";
        public static string Close => "\u004B";
        /// <summary>
        /// Close2, Trash2, Edit2 and Undo2 are separate characters from their base names, so the
        /// font can give each its own glyph.
        /// </summary>
        public static string Close2 => "\u0036";
        public static string Filter => "\u004C";
        public static string Warning => "\u004D";
        public static string Error => "\u004E";
        public static string Installed => "\u004F";
        public static string NotAvailable => "\u0050";
        public static string Camera => "\u0051";
        public static string Image => "\u0052";
        public static string NoCamera => "\u0053";
        public static string RightArrow => "\u0054";
        public static string RoundClose => "\u0055";
        public static string ArrowLeft => "\u0056";
        public static string ArrowRight => "\u0057";
        public static string ArrowUp => "\u0058";
        public static string ArrowDown => "\u0059";
        public static string Search => "\u005A";
        public static string Person => "\u0061";
        public static string SyncWarning => "\u0062";
        public static string Keyboard => "\u0063";
        public static string CheckMark => "\u0064";
        public static string ListView => "\u0065";
        public static string GridView => "\u0066";
        public static string Calendar => "\u0067";
        public static string HugeLeftArrow => "\u0068";
        public static string Drag => "\u0069";
        public static string MaximizeDash => "\u006A";
        public static string Phone => "\u006B";
        public static string NoPhone => "\u006C";
        public static string Pencil => "\u006D";
        public static string RoundCheckMark => "\u006E";
        public static string FillWarning => "\u006F";
        public static string FillWarningTriangle => "\u0070";
        public static string Barcode => "\u0071";
        public static string Mail => "\u0072";
        public static string KeyboardKey => "\u0073";
        public static string IdCard => "\u0074";
        public static string Photo => "\u0075";
        public static string Sign => "\u0076";
        public static string Trash => "\u0077";
        public static string Trash2 => "\u0027";
        public static string Edit => "\u0078";
        public static string Edit2 => "\u0028";
        public static string ArrowBack => "\u0079";
        public static string ArrowForward => "\u007A";
        public static string Zoom => "\u0030";
        public static string Rotate => "\u0031";
        public static string Download => "\u0032";
        public static string ConciergeLinkLogo => "\u0033";
        public static string Failed => "\u0034";
        public static string Undo => "\u0035";
        public static string Undo2 => "\u0037";
        /// <summary>
        /// Hamburger, Time and Lock take 0x21 to 0x23, the lowest characters used by any property
        /// here. Cancel and ThinAdd fill 0x3B and 0x3C, right after Pdf.
        /// </summary>
        public static string Hamburger => "\u0021";
        public static string Time => "\u0022";
        public static string Lock => "\u0023";
        public static string Cancel => "\u003B";
        public static string ThinAdd => "\u003C";
    }

    /// <summary>
    /// These values only render with a Font Awesome font applied. They are not interchangeable with
    /// CymeNiaFontSymbols.
    /// </summary>
    public sealed class FontAwesomeSymbols
    {
        /// <summary>
        /// U+F059 lies in the Unicode Private Use Area, which has no standard glyph, so its look
        /// comes entirely from the applied font.
        /// </summary>
        public static string QuestionMark => "\uf059";
    }
}
