/*
 * A small always-on-top bar near the top of the primary screen. It can be dragged by its title bar
 * or closed. Its buttons open a shopping page in the default handler, and which page opens depends
 * on the button clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PinDesktop
{
    /// <summary>
    /// TaoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TaoWindow : Window
    {
        public TaoWindow()
        {
            InitializeComponent();
            this.Topmost = true;
            this.SetWindowPos();
        }

        private void SetWindowPos()
        {
            // Centres the window using the Width set in XAML, and Top 2 keeps it just below the
            // screen edge.
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            this.Top = 2;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Navigation_Click(object sender, RoutedEventArgs e)
        {
            // The handler relies on the sender being a Button; with any other sender the cast
            // gives null and reading Name throws.
            string btn_name = (sender as Button).Name;
            string navigation_url = "http://www.taobao.com/go/chn/tbk_channel/channelcode.php?pid=YOUR_AFFILIATE_PID&eventid=101329";
            // "TeMai" and any unlisted button name keep the default address set above.
            switch (btn_name)
            {
                case "TeMai":
                    break;
                case "JuHuaSuan":
                    navigation_url = "http://www.taobao.com/go/chn/tbk_channel/jkwt.php?pid=YOUR_AFFILIATE_PID&eventid=102405";
                    break;
                case "ShiPin":
                    navigation_url = "http://www.taobao.com/go/chn/tbk_channel/food.php?pid=YOUR_AFFILIATE_PID&eventid=101865";
                    break;
                case "TianMao":
                    navigation_url = "http://www.tmall.com/go/chn/tbk_channel/tmall_new.php?pid=YOUR_AFFILIATE_PID&eventid=101334";
                    break;
                case "DianPu":
                    navigation_url = "http://www.taobao.com/go/chn/tbk_channel/huangguan.php?pid=YOUR_AFFILIATE_PID&eventid=101858";
                    break;
                case "TaiWanGuang":
                    navigation_url = "http://www.taobao.com/go/chn/tbk_channel/taiwan.php?pid=YOUR_AFFILIATE_PID&eventid=101350";
                    break;
                default:
                    break;
            }

            // The address is started as a process, and the system opens it with its default
            // handler.
            System.Diagnostics.Process.Start(navigation_url);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so the window moves only while that
            // button is held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

    }
}
