/*
 * Drives a small topmost panel that describes the pictures laid out on the desktop wallpaper. A
 * global mouse hook, subscribed only while the full panel is shown, turns left clicks outside the
 * window into hit tests against the picture rectangles read from the pin XML. A hit becomes
 * currentImage, its title fills the text area, and opening the image expander shows it enlarged in
 * an embedded browser. Dislike, share and five filters all act on currentImage; dislike and
 * filtering with the image closed recompose the wallpaper through DrawImage and apply it through
 * SystemParametersInfo. Pause, restart, next and settings are not handled here but raised through
 * DesktopEvent.
 */
using Gma.UserActivityMonitor;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace PinDesktop
{
    /// <summary>
    /// PinInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PinInfo : Window
    {
        #region define
        /// <summary>
        /// Raised for pause, restart, next-wallpaper and settings requests; the subscriber decides
        /// what each DesktopState does, and with no subscriber those buttons only change this
        /// window's own controls.
        /// </summary>
        public event EventHandler<DesktopEventArgs> DesktopEvent;
        /// <summary>
        /// One ImageDescription built from each entry of pinInfos.PinImages by RefleshNow, in the
        /// same order, so an index found in PinImages addresses the same picture here; filters
        /// rename entries in this list only.
        /// </summary>
        private List<ImageDescription> imgforFilter = new List<ImageDescription>();
        /// <summary>
        /// Layout of the pictures on the current wallpaper, read from PinPath.PinInfoXml; it stays
        /// null while that file is missing, which makes clicks, dislike, share and filters do
        /// nothing.
        /// </summary>
        PinInfomation pinInfos;
        /// <summary>
        /// Picture last hit by a click; null until the first hit.
        /// </summary>
        ImageDescription currentImage;
        /// <summary>
        /// Set in browser_LoadCompleted; UseFilter compares it with the current picture's converted
        /// URL so the enlarged image is filtered only once the browser has finished loading.
        /// </summary>
        string loadedImage = "";
        bool autoChange = true;
        /// <summary>
        /// Pixel size returned by the last successful download in SaveBrowserImage, used as the
        /// filter size for the enlarged image.
        /// </summary>
        int loadedImageWidth;
        int loadedImageHeight;
        /// <summary>
        /// Base window height that the expander handlers add row heights to and subtract them from.
        /// </summary>
        double originHeight;
        /// <summary>
        /// While false, closing only hides the window; the owner sets it before a real close.
        /// </summary>
        public bool NeedClose;
        /// <summary>
        /// Filter chosen by the last UseFilter call, read back by the completion handler to build
        /// the output name.
        /// </summary>
        int filterIndex;
        /// <summary>
        /// SetDeskTopBackGround uses this user32 call to apply the composed wallpaper.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        public static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);
        #endregion

        #region Init
        /// <summary>
        /// Places the window and loads the layout but does not subscribe the mouse hook; that
        /// happens only in ShowStoryGrid_Click, so desktop clicks are ignored until the full panel
        /// has been shown.
        /// </summary>
        public PinInfo()
        {
            this.InitializeComponent();
            originHeight = 180;
            SetWindowPos();
            RefleshNow();
            this.Closing += new CancelEventHandler(PinInfo_Closing);
        }

        /// <summary>
        /// Setting always raises Pause or ReStart and swaps the button icon, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsAutoUpdateBG
        {
            get
            {
                return autoChange;
            }
            set
            {
                autoChange = value;
                AutoUpdateBGChange();
            }
        }

        private void PinInfo_Closing(object sender, CancelEventArgs e)
        {
            if (!NeedClose)
            {
                Visibility = Visibility.Hidden;
                e.Cancel = true;
            }
        }
        #endregion

        /// <summary>
        /// Reads the layout only when none is loaded, so a click never replaces what RefleshNow or
        /// Dislike left in memory.
        /// </summary>
        private void LoadImages()
        {
            if (File.Exists(PinPath.PinInfoXml) && pinInfos == null)
            {
                pinInfos = UserParameter.GetPinInfo(PinPath.PinInfoXml);
            }
        }

        /// <summary>
        /// 鼠标按下事件
        /// 点击切换图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            // The hook fires for clicks anywhere on screen and e.Location is in screen
            // coordinates, which is why it is compared with the window's Left and Top.
            if (e.Button == MouseButtons.Left)
            {
                System.Drawing.Point location = e.Location;
                //在Story窗口内。
                if (ClickInPinWindow(location))
                {
                    return;
                }
                // GetIndex returns false both when nothing is hit and when the hit picture is
                // already current, so a repeat click leaves the text and the enlarged image
                // untouched.
                LoadImages();
                if (GetIndex(location))
                {
                    if (String.IsNullOrEmpty(currentImage.Title))
                    {
                        imgDescription.Text = Properties.Resources.TitleEmpty;
                    }
                    else
                    {
                        imgDescription.Text = currentImage.Title;
                    }
                    SetTextBoxHeight(imgDescription.Text);
                    if (wrapImage.IsExpanded)
                    {
                        ShowBigImage();
                    }
                }
            }
        }

        /// <summary>
        /// Estimates wrapped lines from the byte length of the text at ten units of width per byte:
        /// with ActualWidth 300, a 75-byte title gives floor(75 / 30) + 1 = 3 lines.
        /// </summary>
        private void SetTextBoxHeight(string text)
        {
            int textLenght = Encoding.Default.GetByteCount(text);
            int lineCount = (int)System.Math.Floor(textLenght / (imgDescription.ActualWidth / 10)) + 1;
            // The text sets the window height only while the image is closed: 3 lines give 180 +
            // 120 - 80 = 220; with the image open the height from ShowBigImage stays.
            if (!wrapImage.IsExpanded && wrapText.IsExpanded)
            {
                this.Height = originHeight + 40 * lineCount - 80;
                background.Viewport = new System.Windows.Rect(0, 0, 1, 500 / this.Height);
            }
            if (wrapText.IsExpanded)
            {
                // 35 units per line plus 30, so 3 lines give a 135-unit row.
                textRow.Height = new System.Windows.GridLength(35 * lineCount + 30, System.Windows.GridUnitType.Pixel);
            }
        }

        #region Mouse Click Event

        /// <summary>
        /// 获取矩形框位置
        /// </summary>
        /// <param name="pos">当前点击位置</param >
        private bool GetIndex(System.Drawing.PointF pos)
        {
            if (pinInfos == null)
            {
                return false;
            }
            foreach (ImageDescription img in pinInfos.PinImages)
            {
                if (img.Position == new System.Drawing.PointF(0, 0))
                {
                    //不显示
                    continue;
                }
                //匹配点是否存在于现有图片中，一个点只找到其中一张
                if (ContainPoint(pos, img))
                {
                    if (currentImage == null || currentImage.Url != img.Url)
                    {
                        currentImage = img;
                        return true;
                    }
                }
            }
            return false; 
        }

        /// <summary>
        /// Inclusive on all four edges, so a click exactly on a border belongs to the picture.
        /// </summary>
        private bool ContainPoint(System.Drawing.PointF pos, ImageDescription img)
        {
            if (pos.X >= img.Position.X)
            {
                if (pos.Y >= img.Position.Y)
                {
                    if (pos.X <= img.Position.X + img.Width)
                    {
                        if (pos.Y <= img.Position.Y + img.Height)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 点击小框内的图片
        /// </summary>
        /// <param name="pos">鼠标点击屏幕坐标</param>
        private bool ClickInPinWindow(System.Drawing.PointF pos)
        {
            // Clicks inside the panel's own rectangle, edges included, are left to the panel's
            // buttons instead of being treated as desktop picks.
            if (pos.X >= Left && pos.Y >= Top && pos.X <= Left + this.Width && pos.Y <= Top + this.Height)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 设置窗口位置
        /// </summary>
        private void SetWindowPos()
        {
            // Centres the window horizontally on the primary screen, using the Width set in XAML,
            // and keeps it 2 units below the top.
            Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            Top = 2;
        }
        #endregion


        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Nothing changes here unless currentImage has a URL ending in "192".
            ShowBigImage();
        }

        /// <summary>
        /// Image closed: the window shrinks to fit the open text area, or to originHeight - 60
        /// (120) when the text is closed too.
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (wrapText.IsExpanded)
            {
                this.Height = originHeight + imgDescription.ActualHeight - 80;
            }
            else
            {
                this.Height = originHeight -60;
            }
            background.Viewport = new System.Windows.Rect(0, 0, 1, 500 / this.Height);
        }

        /// <summary>
        /// Text closed: the row shrinks to its 30-unit header, and the window shrinks by the same
        /// amount only when the image is closed, since otherwise ShowBigImage set its height.
        /// </summary>
        private void Expander_Collapsed_1(object sender, RoutedEventArgs e)
        {
            if (!wrapImage.IsExpanded)
            {
                this.Height = this.Height - textRow.Height.Value + 30;
                background.Viewport = new System.Windows.Rect(0, 0, 1, 500 / this.Height);
            }
            textRow.Height = new System.Windows.GridLength(30, System.Windows.GridUnitType.Pixel);
        }

        private void Expander_Expanded_1(object sender, RoutedEventArgs e)
        {
            // Guards against the handler running before imgDescription has been assigned.
            if (imgDescription != null)
            { 
                SetTextBoxHeight(imgDescription.Text); 
            }
        }

        #region 展开图片

        /// <summary>
        /// Acts only for URLs ending in "192": the window grows to the screen height less 30 and
        /// the browser shows the ConvertUrl address inside the page from ConvertHtml.
        /// </summary>
        private void ShowBigImage()
        {
            if (currentImage != null && currentImage.Url.EndsWith("192"))
            {
                this.Height = System.Windows.SystemParameters.PrimaryScreenHeight - 30;
                background.Viewport = new System.Windows.Rect(0, 0, 1, 500 / this.Height);
                browser.NavigateToString(ConvertHtml(ConvertUrl(currentImage.Url)));
            }
        }

        /// <summary>
        /// Wraps a picture address in a minimal page whose body background is resources/paper.jpg
        /// under PinFolderPath; the address is inserted as given, without escaping.
        /// </summary>
        private string ConvertHtml(string oldurl)
        {
            string newUrl =
                "<html><head>" +
                "</head><body background=\"" + PinPath.PinFolderPath + "resources/paper.jpg\">" +
                "<img src=\"" + oldurl + "\"></img>" +
                "</body></html>";
            return newUrl;
        }

        /// <summary>
        /// Replaces the last three characters with "554": "…/abc192" becomes "…/abc554".
        /// </summary>
        private string ConvertUrl(string oldurl)
        {
            return oldurl.Substring(0, oldurl.Length - 3) + "554";
        }
        #endregion

        /// <summary>
        /// Collapses to a 40-unit strip, stops listening to desktop clicks and drops topmost;
        /// ShowStoryGrid_Click reverses each of these.
        /// </summary>
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            storyGrid.Visibility = Visibility.Hidden;
            minGrid.Visibility = Visibility.Visible;
            HookManager.MouseDown -= HookManager_MouseDown;
            this.Height = 40;
            gridRow2.Visibility = Visibility.Hidden;
            this.Topmost = false;
        }

        /// <summary>
        /// Restores the full panel with the prompt text, the text open and the image closed; each
        /// call adds one hook subscription and Min_Click removes one.
        /// </summary>
        private void ShowStoryGrid_Click(object sender, RoutedEventArgs e)
        {
            minGrid.Visibility = Visibility.Hidden;
            storyGrid.Visibility = Visibility.Visible;
            HookManager.MouseDown += HookManager_MouseDown;
            this.Height = originHeight;
            imgDescription.Text = "点击需要查看的图片";
            wrapText.IsExpanded = true;
            wrapImage.IsExpanded = false; 
            if (!wrapImage.IsExpanded)
            {
                this.Height = originHeight;
                background.Viewport = new System.Windows.Rect(0, 0, 1, 500 / this.Height);
            }
            // The text row starts at 80 units, above the 30-unit collapsed header.
            textRow.Height = new System.Windows.GridLength(80, System.Windows.GridUnitType.Pixel);
            
            gridRow2.Visibility = Visibility.Visible;
            this.Topmost = true;
            background.Viewport = new System.Windows.Rect(0, 0, 1, 500 / this.Height);
        }

        private void Dislike_Click(object sender, RoutedEventArgs e)
        {
            if (pinInfos != null && currentImage != null)
            {
                // Only the in-memory list changes: every copy of the picture in the layout goes. The
                // wallpaper is then rebuilt from what is left.
                pinInfos.PinImages.RemoveAll(img => img.Url == currentImage.Url);
                // Recomposes at the primary screen size rounded to whole pixels, with the frame
                // image and colours read from PinSetting.xml, into bg.bmp under PinImageSavePath,
                // the file then applied as wallpaper.
                string bgName = "bg.bmp";
                ThemeData data = new ThemeData();
                UserParameter.GetTheme(PinPath.PinSettingPath + "PinSetting.xml", data);
                DrawImage.ComposeImageAsync(pinInfos.PinImages, Convert.ToInt32(SystemParameters.PrimaryScreenWidth + 0.5),
                    Convert.ToInt32(SystemParameters.PrimaryScreenHeight + 0.5), PinPath.PinImageSavePath, bgName,
                    72, 192,
                    data.ImagePath, data.FillColor, data.BoderColor);
                SetDeskTopBackGround(PinPath.PinImageSavePath + bgName);
                // Rebuilds imgforFilter so its order matches PinImages again.
                RefleshNow();
                return;
            }
            // Without a layout or a selected picture only a message is shown.
            imgDescription.Text = Properties.Resources.NoImage;
        }

        private void SetDeskTopBackGround(string imagepath)
        {
            // Action 20 is SPI_SETDESKWALLPAPER and flag 0x2 broadcasts the change without writing
            // it to the user profile.
            SystemParametersInfo(20, 0, imagepath, 0x2);
        }

        /// <summary>
        /// 刷新当前选中图片
        /// </summary>
        public void RefleshNow()
        {
            // Unlike LoadImages, always re-reads the XML and rebuilds imgforFilter; if the file is
            // missing the previous layout stays. It also ends the waiting state from
            // ChangeDesktop_Click by showing the next button again.
            if (File.Exists(PinPath.PinInfoXml))
            {
                pinInfos = UserParameter.GetPinInfo(PinPath.PinInfoXml);
                imgforFilter.Clear();
                foreach (var img in pinInfos.PinImages)
                {
                    imgforFilter.Add(new ImageDescription(img));
                }
            }
            nextButton.Visibility = Visibility.Visible;
            changeDesktopProgress.Visibility = Visibility.Hidden;

        }

        private void AutoUpdateBGChange()
        {
            // The icon shows the action the button will take next: the refresh image while paused,
            // the pause image while running.
            if (autoChange == false)
            {
                if (DesktopEvent != null)
                {
                    DesktopEvent(this, new DesktopEventArgs(DesktopState.Pause));
                }
                autoRefleshButton.ToolTip = Properties.Resources.ReStartAuto;
                autoReflesh.Source = new BitmapImage(new Uri(" pack://application:,,,/Resources/reflesh.png"));
            }
            else
            {
                if (DesktopEvent != null)
                {
                    DesktopEvent(this, new DesktopEventArgs(DesktopState.ReStart));
                }
                autoRefleshButton.ToolTip = Properties.Resources.CancleAuto;
                autoReflesh.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/pause.png"));
            }
        }
        private void SetAutoChange_Click(object sender, RoutedEventArgs e)
        {
            IsAutoUpdateBG = !IsAutoUpdateBG;
        }


        private void ChangeDesktop_Click(object sender, RoutedEventArgs e)
        {
            if (DesktopEvent != null)
            {
                DesktopEvent(this, new DesktopEventArgs(DesktopState.Next));
            }

            // The progress indicator stays in place of the next button until RefleshNow is called.
            changeDesktopProgress.Visibility = Visibility.Visible;
            nextButton.Visibility = Visibility.Hidden;
        }

        private void Set_Click(object sender, RoutedEventArgs e)
        {
            if (DesktopEvent != null)
            {
                DesktopEvent(this, new DesktopEventArgs(DesktopState.Set));
            }
        }
        /// <summary>
        /// 设置分享图片的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Share_Click(object sender, RoutedEventArgs e)
        {
            if (pinInfos != null && currentImage != null)
            {
                ShareWindow share = new ShareWindow(currentImage);
                share.ShowDialog();
            }
        }

        #region Filter
        private void Gotham_Click(object sender, RoutedEventArgs e)
        {
            UseFilter(0);
        }

        private void Toaster_Click(object sender, RoutedEventArgs e)
        {
            UseFilter(1);
        }

        private void Nashville_Click(object sender, RoutedEventArgs e)
        {
            UseFilter(2);
        }

        private void Lomo_Click(object sender, RoutedEventArgs e)
        {
            UseFilter(3);
        }

        private void Kelvin_Click(object sender, RoutedEventArgs e)
        {
            UseFilter(4);
        }

        // filter index: 0 Gotham 1 Toaster 2 Nashville 3 Lomo 4 Kelvin
        private void UseFilter(int index)
        {
            // With the image closed, the saved wallpaper tile named after currentImage is filtered
            // into a sibling file; with it open, the enlarged picture is downloaded first and
            // filtered at its downloaded size, but only once the browser has finished loading it.
            if (pinInfos != null && currentImage != null)
            {
                filterIndex = index;
                if (wrapImage.IsExpanded == false)
                {
                    string inputName = PinPath.PinImageSavePath + currentImage.Name;

                    Filter(inputName, BuildFilterName(inputName, index), index, currentImage.Width, currentImage.Height);
                }
                else
                {
                    if (loadedImage == ConvertUrl(currentImage.Url))
                    {
                        SaveBrowserImage();
                        // Replaces the last seven characters of the name: "abc192.jpg" becomes
                        // "abc554.jpg", the path SaveBrowserImage writes to.
                        string inputName = PinPath.PinImageSavePath + currentImage.Name.Substring(0, currentImage.Name.Length - 7) + "554.jpg";
                        if (File.Exists(inputName))
                        {
                            Filter(inputName, BuildFilterName(inputName, index), index, loadedImageWidth, loadedImageHeight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存浏览器中显示的大图，供滤镜使用
        /// </summary>
        private void SaveBrowserImage()
        {
            string filename = PinPath.PinImageSavePath + currentImage.Name.Substring(0, currentImage.Name.Length - 7) + "554.jpg";
            try
            {
                // Downloads the ConvertUrl address again instead of reading it from the browser.
                var size = DownloadImage.Download(ConvertUrl(currentImage.Url), filename);
                loadedImageWidth = size.Width;
                loadedImageHeight = size.Height;
            }
            catch (System.Net.WebException)
            {
                // 下载失败时不生成文件，UseFilter 不应用滤镜
            }
        }

        private void Filter(string input, string output, int index, int width, int height)
        {
            // Completion goes to image_ImageFilterCompleteEvent; an index outside 0-4 starts no
            // filter.
            ImageFilter saveImage = new ImageFilter(input, output, width, height);
            saveImage.ImageFilterCompleteEvent += new EventHandler<EventArgs>(image_ImageFilterCompleteEvent);
            switch (index)
            {
                case 0:
                    saveImage.Gotham();
                    break;
                case 1:
                    saveImage.Toaster();
                    break;
                case 2:
                    saveImage.Nashville();
                    break;
                case 3:
                    saveImage.Lomo();
                    break;
                case 4:
                    saveImage.Kelvin();
                    break;
            }
        }

        private void image_ImageFilterCompleteEvent(object sender, EventArgs e)
        {
            // With the image closed, the picture's slot in imgforFilter takes the filtered file
            // name and the wallpaper is recomposed from that list; with it open, the browser shows
            // the filtered download.
            if (wrapImage.IsExpanded == false)
            {
                string bgName = "bg.bmp";
                ThemeData data = new ThemeData();
                UserParameter.GetTheme(PinPath.PinSettingPath + "PinSetting.xml", data);
                //应用滤镜
                int index = pinInfos.PinImages.FindIndex(img => img.Name == currentImage.Name);
                // 换过壁纸或不喜欢后，选中的图片已不在当前壁纸中
                if (index < 0)
                    return;
                // Built from currentImage.Name rather than the slot's current name, so a second
                // filter replaces the first instead of stacking: "abc.jpg" becomes
                // "abcToaster.jpg" either way.
                imgforFilter[index].Name = BuildFilterName(currentImage.Name, filterIndex);
                DrawImage.ComposeImageAsync(imgforFilter, Convert.ToInt32(SystemParameters.PrimaryScreenWidth + 0.5), 
                    Convert.ToInt32(SystemParameters.PrimaryScreenHeight + 0.5), PinPath.PinImageSavePath, bgName,
                    72, 192,
                    data.ImagePath, data.FillColor, data.BoderColor);
                SetDeskTopBackGround(PinPath.PinImageSavePath + bgName);
            }
            else
            {
                string newUrl = PinPath.PinImageSavePath + currentImage.Name.Substring(0, currentImage.Name.Length - 7) + "554.jpg";
                browser.NavigateToString(ConvertHtml(BuildFilterName(newUrl, filterIndex)));
            }
        }

        private string BuildFilterName(string oldname, int index)
        {
            // Drops the last four characters and appends the filter name plus ".jpg": "abc.jpg"
            // with index 2 gives "abcNashville.jpg"; any other index returns the name unchanged.
            switch (index)
            {
                //G Gotham
                case 0:
                    return oldname.Substring(0, oldname.Length - 4) + "Gotham.jpg";
                //T Toaster
                case 1:
                    return oldname.Substring(0, oldname.Length - 4) + "Toaster.jpg";
                //N Nashville
                case 2:
                    return oldname.Substring(0, oldname.Length - 4) + "Nashville.jpg";
                //L Lomo
                case 3:
                    return oldname.Substring(0, oldname.Length - 4) + "Lomo.jpg";
                //K Kelvin
                case 4:
                    return oldname.Substring(0, oldname.Length - 4) + "Kelvin.jpg";
                default:
                    return oldname;
            }
        }
        #endregion

        private void browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Stores the converted URL of currentImage, not the page actually loaded, so any
            // finished navigation, the filtered preview included, counts as the current picture
            // being shown.
            loadedImage = ConvertUrl(currentImage.Url);
        }

        public bool VisibilityBeforeTopMost { get; set; }

        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Tao_Click(object sender, RoutedEventArgs e)
        {
            TaoWindow tao = new TaoWindow();
            tao.ShowDialog();
        }
        
    }
}
