using System.Windows;
using System.Windows.Controls;

namespace PinDesktop
{
    /// <summary>
    /// BootRunWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BootRunWindow : Window
    {
        public BootRunWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Uac.IsAdmin();
        }

        private void BootRun_Click(object sender, RoutedEventArgs e)
        {
            Uac.UacValidate("BootRun.exe");
            // Closes the dialog and makes ShowDialog return true; WPF throws if this window was
            // not opened with ShowDialog.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
