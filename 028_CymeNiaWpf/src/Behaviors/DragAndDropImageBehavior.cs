/*
 * Lets any framework element accept one dropped image file and exposes its path through the
 * bindable ImagePath property. Dropping is switched on when the behavior attaches. During
 * drag-over, anything other than exactly one file that ImageValidator accepts is refused with no
 * drop effect; on drop, the single path is written to ImagePath.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CymeNia.Wpf.ImageProcessing;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class DragAndDropImageBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(
            nameof(ImagePath),
            typeof(string),
            typeof(DragAndDropImageBehavior));

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Without AllowDrop the element never raises DragOver or Drop.
            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragOver += AssociatedObjectOnDragOver;
            AssociatedObject.Drop += AssociatedObjectOnDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragOver -= AssociatedObjectOnDragOver;
            AssociatedObject.Drop -= AssociatedObjectOnDrop;
        }

        private static void AssociatedObjectOnDragOver(object sender, DragEventArgs e)
        {
            // The as cast yields null when the dragged data is not a file list, such as dragged
            // text.
            var droppedFilePaths = e.Data.GetData(DataFormats.FileDrop) as string[];

            // Example: dragging two valid images gives Length 2, so the drop is refused. Marking
            // the event handled keeps later handlers from replacing the None effect.
            if (droppedFilePaths == null || droppedFilePaths.Length != 1 || !ImageValidator.IsValidImage(droppedFilePaths[0]))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void AssociatedObjectOnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var droppedFilePaths = e.Data.GetData(DataFormats.FileDrop) as string[];

                // A drop of several files leaves ImagePath unchanged.
                if (droppedFilePaths.Length == 1)
                {
                    ImagePath = droppedFilePaths.First();
                }
            }
        }
    }
}
