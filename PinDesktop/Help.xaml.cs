/*
 * Code-behind for the help window; its constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PinDesktop
{
    /// <summary>
    /// Help.xaml 的交互逻辑
    /// </summary>
    public partial class Help : Window
    {
        public Help()
        {
            InitializeComponent();
        }
    }
}
