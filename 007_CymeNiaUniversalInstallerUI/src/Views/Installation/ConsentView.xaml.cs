using System.Windows.Controls;
using CymeNia.Wpf;

namespace CymeNia.UniversalInstaller.UI.Views.Installation
{
    public partial class ConsentView : UserControl, IView
    {
        /// <summary>
        /// Listed under InstallationRegion in RegisterUi; its view model is resolved by type.
        /// </summary>
        public ConsentView()
        {
            InitializeComponent();
        }
    }
}
