using System.Windows.Controls;
using CymeNia.Wpf.Dialogs;

namespace CymeNia.UniversalInstaller.UI.Views.Dialogs
{
    public partial class ConfirmationDialogView : UserControl, IDialogView
    {
        /// <summary>
        /// Shown through the dialog service; it has no region registration.
        /// </summary>
        public ConfirmationDialogView()
        {
            InitializeComponent();
        }
    }
}
