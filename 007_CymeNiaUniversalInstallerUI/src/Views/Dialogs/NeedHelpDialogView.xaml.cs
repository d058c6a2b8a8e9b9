using System.Windows.Controls;
using CymeNia.Wpf.Dialogs;

namespace CymeNia.UniversalInstaller.UI.Views.Dialogs
{
    public partial class NeedHelpDialogView : UserControl, IDialogView
    {
        /// <summary>
        /// Shown through the dialog service with the form as its parameter.
        /// </summary>
        public NeedHelpDialogView()
        {
            InitializeComponent();
        }
    }
}
