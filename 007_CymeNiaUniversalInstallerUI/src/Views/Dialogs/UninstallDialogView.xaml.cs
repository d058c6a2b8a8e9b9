using System.Windows.Controls;
using CymeNia.Wpf.Dialogs;

namespace CymeNia.UniversalInstaller.UI.Views.Dialogs
{
    public partial class UninstallDialogView : UserControl, IDialogView
    {
        /// <summary>
        /// Shown through the dialog service; it has no region registration.
        /// </summary>
        public UninstallDialogView()
        {
            InitializeComponent();
        }
    }
}
