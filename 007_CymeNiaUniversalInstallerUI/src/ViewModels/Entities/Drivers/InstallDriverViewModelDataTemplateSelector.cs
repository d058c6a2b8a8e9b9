/*
 * Picks an item template for install-mode driver lists. The tooltip check must come first, because
 * DriverWithToolTipViewModel is also a DriverViewModel. Anything unmatched, including uninstall
 * composites, falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public class InstallDriverViewModelDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DriverTemplate { get; set; }
        public DataTemplate DriverWithTooltipTemplate { get; set; }
        public DataTemplate CompositeDriverTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DriverWithToolTipViewModel)
            {
                return DriverWithTooltipTemplate;
            }

            if (item is DriverViewModel)
            {
                return DriverTemplate;
            }

            if (item is InstallCompositeDriverViewModel)
            {
                return CompositeDriverTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
