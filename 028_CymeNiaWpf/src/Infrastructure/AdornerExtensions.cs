/*
 * Adds or removes an adorner on an element's adorner layer, and does nothing when no adorner layer
 * is found above the element in the visual tree.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace CymeNia.Wpf.Infrastructure
{
    public static class AdornerExtensions
    {
        public static void TryAddAdorner(this UIElement uiElement, Adorner adorner)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(uiElement);
            if (adornerLayer != null)
            {
                var adorners = adornerLayer.GetAdorners(uiElement);
                // GetAdorners returns null while the element has no adorners; the Contains check
                // stops the same adorner from being added twice.
                if (adorners == null || !adorners.Contains(adorner))
                {
                    adornerLayer.Add(adorner);
                }
            }
        }

        public static void TryRemoveAdorner(this UIElement uiElement, Adorner adorner)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(uiElement);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(adorner);
            }
        }
    }
}
