using System.Windows;
using System.Windows.Controls;

namespace PinDesktop
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow :Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Only valid when shown via ShowDialog; assigning closes the window, and ShowDialog
            // returns true only when PinUpdate started.
            DialogResult = Uac.UacValidate(System.AppDomain.CurrentDomain.BaseDirectory + "PinUpdate.exe");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window; ShowDialog returns false.
            DialogResult = false;
        }
    }
}
