/*
 * Supplies the text of a RichTextBox to the watermark base as plain text, with leading and
 * trailing CR and LF characters removed.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace CymeNia.Wpf.Behaviors
{
    public class RichTextBoxWatermarkBehavior : TextBoxBaseWatermarkBehavior
    {
        private static readonly char[] NewLineCharacters = { '\r', '\n' };

        protected override string GetAssosiatedText()
        {
            var richTextBox = (RichTextBox) AssociatedObject;

            // A TextRange over an empty document still contains a paragraph break, so trimming
            // newlines lets an empty box read as empty.
            return new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd)
                .Text.Trim(NewLineCharacters);
        }
    }
}
