/*
 * Returns the attached element's Text, cast to TextBox, to the watermark base class.
 */
using System.Windows.Controls;

namespace CymeNia.Wpf.Behaviors
{
public sealed class TextBoxWatermarkBehavior : TextBoxBaseWatermarkBehavior
{
    protected override string GetAssosiatedText()
    {
        return ((TextBox)AssociatedObject).Text;
    }
}
}
