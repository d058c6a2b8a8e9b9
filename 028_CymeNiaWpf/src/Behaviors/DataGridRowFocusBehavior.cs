/*
 * Selects a DataGrid row as soon as the left mouse button goes down anywhere on it. Row handlers
 * are added as the grid generates rows and removed as rows unload, so a row container that is
 * loaded again gets only one handler.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;


namespace CymeNia.Wpf.Behaviors
{
    public class DataGridRowFocusBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            var dataGrid = AssociatedObject;

            dataGrid.LoadingRow += DataGridOnLoadingRow;
            dataGrid.UnloadingRow += DataGridOnUnloadingRow;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            var dataGrid = AssociatedObject;

            dataGrid.LoadingRow -= DataGridOnLoadingRow;
            dataGrid.UnloadingRow -= DataGridOnUnloadingRow;
        }

        /// <summary>
        /// Static handlers hold no instance state, so one handler serves every grid this behavior
        /// is attached to.
        /// </summary>
        private static void DataGridOnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.PreviewMouseLeftButtonDown += DataGridRowOnPreviewMouseLeftButtonDown;
        }

        private static void DataGridOnUnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.PreviewMouseLeftButtonDown -= DataGridRowOnPreviewMouseLeftButtonDown;
        }

        private static void DataGridRowOnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The tunneling Preview event reaches the row before any child cell or control handles
            // the click, so clicking a control inside the row still selects the row.
            var dataGridRow = (DataGridRow) sender;
            dataGridRow.IsSelected = true;
        }
    }
}
