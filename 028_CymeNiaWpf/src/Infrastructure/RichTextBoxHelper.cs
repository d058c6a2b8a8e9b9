/*
 * Strips formatting from text pasted into a RichTextBox. While the switch is on, a pasting handler
 * loads any RTF on the clipboard into a scratch FlowDocument. It then reads the plain text back
 * and replaces the paste data with a text-only DataObject.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CymeNia.Wpf.Infrastructure
{
    public static class RichTextBoxHelper
    {
        public static readonly DependencyProperty ShouldPreventFormatedTextPastingProperty = DependencyProperty.RegisterAttached(
            "ShouldPreventFormatedTextPasting",
            typeof(bool),
            typeof(TextBoxHelper),
            new PropertyMetadata(false, OnShouldPreventFormatedTextPastingChanged));

        public static void SetShouldPreventFormatedTextPasting(RichTextBox richTextBox, bool value)
        {
            richTextBox.SetValue(ShouldPreventFormatedTextPastingProperty, value);
        }

        public static bool GetShouldPreventFormatedTextPasting(RichTextBox richTextBox)
        {
            return (bool)richTextBox.GetValue(ShouldPreventFormatedTextPastingProperty);
        }

        private static void OnShouldPreventFormatedTextPastingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                DataObject.AddPastingHandler(dependencyObject, OnPasteFormattedText);
            }
            else
            {
                DataObject.RemovePastingHandler(dependencyObject, OnPasteFormattedText);
            }
        }

        private static void OnPasteFormattedText(object sender, DataObjectPastingEventArgs e)
        {
            // The true argument also counts formats that can be converted to RTF; if none is
            // present, the paste goes through unchanged.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.Rtf, true))
            {
                return;
            }

            var rtf = e.SourceDataObject.GetData(DataFormats.Rtf) as string;

            var flowDocument = new FlowDocument();
            flowDocument.SetValue(FlowDocument.TextAlignmentProperty, TextAlignment.Left);
            var textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            // When the RTF string is null or empty, or the range cannot load RTF, the range stays
            // empty and the paste inserts no text.
            if (textRange.CanLoad(DataFormats.Rtf) && !string.IsNullOrEmpty(rtf))
            {
                using (var memoryStream = new System.IO.MemoryStream(Encoding.ASCII.GetBytes(rtf)))
                {
                    textRange.Load(memoryStream, DataFormats.Rtf);
                }
            }

            var dataObject = new DataObject();
            // TextRange.Text separates paragraphs with Environment.NewLine; replacing that with a
            // bare \n makes each line break a single character.
            dataObject.SetData(DataFormats.Text, textRange.Text.Replace(Environment.NewLine, "\n"));
            e.DataObject = dataObject;
        }
    }
}
