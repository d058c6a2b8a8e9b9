/*
 * Picks an item template for uninstall-mode driver lists. DriverWithToolTipViewModel is tested
 * first because it is also a DriverViewModel. Install-mode composites are not matched and fall
 * back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public sealed class UninstallDriverViewModelDataTemplateSelector : DataTemplateSelector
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

            if (item is UninstallCompositeDriverViewModel)
            {
                return CompositeDriverTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
