using System;
using System.Windows;
using System.Windows.Threading;
using CymeNia.UniversalInstaller.Resources;

namespace CymeNia.UniversalInstaller.UI.Views
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();

            // The year from the local clock is passed as the format's first argument.
            CopyrightTextBlock.Text = string.Format(UniversalInstallerResources.CopyrightMessage, DateTime.Now.Year);
        }
    }
}
