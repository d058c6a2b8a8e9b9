using System.Windows.Controls;
using CymeNia.Wpf;

namespace CymeNia.UniversalInstaller.UI.Views.ApplicationModification
{
    public partial class ModifyApplicationMainView : UserControl, IView
    {
        /// <summary>
        /// Listed under ApplicationModificationRegion in RegisterUi; its view model is resolved by
        /// type.
        /// </summary>
        public ModifyApplicationMainView()
        {
            InitializeComponent();
        }
    }
}
