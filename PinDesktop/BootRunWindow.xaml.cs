using System.Windows;
using System.Windows.Controls;

namespace PinDesktop
{
    /// <summary>
    /// BootRunWindow.xaml 的交互逻辑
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
            // Closes the dialog and makes ShowDialog return whether BootRun started; WPF throws if
            // this window was not opened with ShowDialog.
            this.DialogResult = Uac.UacValidate(System.AppDomain.CurrentDomain.BaseDirectory + "BootRun.exe");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
