/*
 * Shows a topmost, screen-centred window whose embedded browser opens a share page for one
 * picture, starting with the xlWeibo target as soon as it is built.
 */
using System.Windows;
using System.Windows.Controls;

namespace PinDesktop
{
    /// <summary>
    /// ShareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareWindow : Window
    {
        ImageDescription currentImage;

        public ShareWindow(ImageDescription image)
        {
            InitializeComponent();
            currentImage = image;
            this.Topmost = true;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Share("xlWeibo");
        }

        public void Share(string type)
        {
            // The fixed prompt with the title and the picture URL are escaped so line breaks and
            // ampersands stay inside their query parameters.
            string info = System.Uri.EscapeDataString("刚刚从桌面故事中看到一张好图，与大家分享分享。\n" + currentImage.Title);
            string pic = System.Uri.EscapeDataString(currentImage.Url);
            // Default link, replaced by every named case; an unknown type returns before
            // navigating.
            string url = "http://v.t.sina.com.cn/share/share.php?url=www.wallpaper-share.example&title=" + info + "&pic=" + pic;
            
            switch (type)
            {
                case "xlWeibo":
                    url = "http://v.t.sina.com.cn/share/share.php?url=www.wallpaper-share.example&title=" + info + "&pic=" + pic;
                    break;
                case "qqWeibo":
                    url = "http://share.v.t.qq.com/index.php?c=share&a=index&url=www.wallpaper-share.example&title=" + info + "&pic=" + pic;
                    break;
                case "qqSpace":
                    // This target takes the picture under pics instead of pic.
                    url = "http://sns.qzone.qq.com/cgi-bin/qzshare/cgi_qzshare_onekey?url=www.wallpaper-share.example&title=" + info + "&pics=" + pic;
                    break;
                default:
                    return;
            }
            this.shareBrowser.Navigate(new System.Uri(url));
        }

        private void Share_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Name is used as the share type, so button names must match the
            // case labels in Share.
            string type = (sender as Button).Name;
            Share(type);
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
