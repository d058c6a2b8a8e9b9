namespace CymeNia.Wpf.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Provides a Behavior to enabled drop/drag file from Windows Explorer.. Example
    /// <code>
    /// &lt;Grid AllowDrop=&quot;True&quot;
    ///      xmlns:interactions=&quot;clr-namespace:Microsoft.Xaml.Behaviors.Interactions;assembly=Microsoft.Xaml.Behaviors&quot;
    ///      xmlns:behaviors=&quot;clr-namespace:CymeNia.Wpf.Behaviors;assembly=CymeNia.Wpf&quot;&gt;
    ///      &lt;interactions:Interaction.Behaviors&gt;
    ///        &lt;behaviors:DragAndDropFileBehavior /&gt;
    ///      &lt;/interactions:Interaction.Behaviors&gt;
    ///&lt;/Grid&gt;
    /// </code>
    /// </summary>
    public class DragAndDropFileBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Provides a DependencyProperty that contains the drop file path.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register(
                nameof(FilePath),
                typeof(string),
                typeof(DragAndDropFileBehavior));

        /// <summary>
        /// Provides a DependencyProperty that contains the file acceptable extensions.
        /// </summary>
        public static readonly DependencyProperty FileExtensionsProperty =
            DependencyProperty.Register(
                nameof(FileExtensions),
                typeof(IReadOnlyCollection<string>),
                typeof(DragAndDropFileBehavior));

        /// <summary>
        /// Provides a FilePath that contains the drop file path.
        /// </summary>
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// Provides a FileExtensions that contains the file acceptable extensions.
        /// </summary>
        public IReadOnlyCollection<string> FileExtensions
        {
            get { return (IReadOnlyCollection<string>)GetValue(FileExtensionsProperty); }
            set { SetValue(FileExtensionsProperty, value); }
        }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();

            // Without AllowDrop the element never raises DragOver or Drop, so it is set here even
            // when the markup leaves it out.
            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragOver += AssociatedObjectOnDragOver;
            AssociatedObject.Drop += AssociatedObjectOnDrop;
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragOver -= AssociatedObjectOnDragOver;
            AssociatedObject.Drop -= AssociatedObjectOnDrop;
        }

        private void AssociatedObjectOnDragOver(object sender, DragEventArgs e)
        {
            // GetData gives null when the dragged data is not a file list, such as dragged text,
            // and the check below then rejects it.
            var item = (string[])e.Data.GetData(DataFormats.FileDrop);

            // Only rejected drags are marked handled with no effect. Accepted drags keep the
            // default effect, so the cursor shows that a drop is possible.
            if (!CheckIfDropAllowed(item))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Accepts exactly one path whose extension is listed in FileExtensions, ignoring case, or
        /// any extension when FileExtensions is not set. The extension includes the dot, so entries
        /// must look like ".pdf". For example,
        /// "C:\Docs\Report.PDF" gives ".PDF", which matches ".pdf".
        /// </summary>
        private bool CheckIfDropAllowed(IReadOnlyList<string> draggableItems)
        {
            if (draggableItems != null && draggableItems.Count == 1)
            {
                var sourcePath = draggableItems[0];
                // GetExtension returns null only for a null path.
                var extension = System.IO.Path.GetExtension(sourcePath);

                if (extension != null && (FileExtensions == null || FileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return false;
        }

        private void AssociatedObjectOnDrop(object sender, DragEventArgs e)
        {
            // Dropping several files leaves FilePath unchanged. Setting FilePath pushes the path
            // to whatever is bound to it.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                var items = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

                if (items != null && items.Length == 1)
                {
                    FilePath = items[0];
                }
            }
        }
    }
}
