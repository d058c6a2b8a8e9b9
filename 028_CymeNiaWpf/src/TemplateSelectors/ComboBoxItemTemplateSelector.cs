/*
 * Chooses a data template for combo box content by where that content is presented.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.Wpf.TemplateSelectors
{
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedTemplate { get; set; }

        public DataTemplate DropDownTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A templated parent of ComboBox means the selection area; any other parent gets
            // DropDownTemplate. The container must be a ContentPresenter.
            return ((ContentPresenter)container).TemplatedParent is ComboBox ? SelectedTemplate : DropDownTemplate;
        }
    }
}
