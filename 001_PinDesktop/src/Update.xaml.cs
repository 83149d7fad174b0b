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
            Uac.UacValidate("PinUpdate.exe");
            // Only valid when shown via ShowDialog; assigning closes the window and returns true.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window; ShowDialog returns false.
            DialogResult = false;
        }
    }
}
