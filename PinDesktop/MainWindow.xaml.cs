using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

namespace PinDesktop
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// 程序主窗口，也是设置窗口；负责启动 PinInfo、TopMostWin 和定时更换桌面
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// PinPath.PinSettingPath must end in a separator, because the file name is appended
        /// directly.
        /// </summary>
        string settingFile = PinPath.PinSettingPath + "PinSetting.xml";
        List<BgType> bgTypes = new List<BgType>();
        PinInfo pinInfo;
        TopMostWin topMostWin;
        DispatcherTimer changeTimer = new DispatcherTimer();
        BackgroundWorker changeDesktopBW = new BackgroundWorker();

        public MainWindow()
        {
            InitializeComponent();
            Directory.CreateDirectory(PinPath.PinImageSavePath);
            if (!File.Exists(settingFile))
            {
                UserParameter.CreateDataFile(settingFile, 30, 1, 1);
            }
            UserParameter.AddGuid(settingFile);
            // Runs before the timer and PinInfo are set up, since both use the values and check
            // boxes it fills.
            double interval = LoadParameter();

            changeDesktopBW.DoWork += new DoWorkEventHandler(changeDesktopBW_DoWork);
            changeDesktopBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(changeDesktopBW_RunWorkerCompleted);
            changeTimer.Interval = TimeSpan.FromMinutes(interval);
            changeTimer.Tick += new EventHandler(changeTimer_Tick);

            pinInfo = new PinInfo();
            // Attached before IsAutoUpdateBG is set below, so the Pause or ReStart raised by that
            // setter already stops or starts changeTimer.
            pinInfo.DesktopEvent += new EventHandler<DesktopEventArgs>(pinInfo_DesktopEvent);
            pinInfo.Show();
            topMostWin = new TopMostWin();
            topMostWin.TopMostEvent += new EventHandler<TopMostEventArgs>(topMostWin_TopMostEvent);
            topMostWin.Show();

            // 触发 Pause / ReStart，停止或启动定时器
            pinInfo.IsAutoUpdateBG = autoUpdateBG.IsChecked == true;
            if (openUpdateBG.IsChecked == true)
            {
                // The timer's first tick comes only after a full interval, so this gives a new
                // wallpaper at startup.
                ChangeDesktop();
            }
        }

        /// <summary>
        /// 读取设置并显示在窗口中，返回更换间隔
        /// </summary>
        private double LoadParameter()
        {
            double interval = 30;
            ThemeData theme = new ThemeData();
            UserParameter.GetParameter(settingFile, ref interval, bgTypes, theme);
            intervalText.Text = interval.ToString();
            bgTypeList.ItemsSource = bgTypes;

            bool isopenUpdateBG = false, isautoUpdateBG = true;
            UserParameter.GetUpdateBG(settingFile, ref isopenUpdateBG, ref isautoUpdateBG);
            openUpdateBG.IsChecked = isopenUpdateBG;
            autoUpdateBG.IsChecked = isautoUpdateBG;

            // StyleFile.xml must exist, or XElement.Load throws. The theme numbers offered run
            // from 1 to the count of Theme elements.
            int themeCount = XElement.Load(AppDomain.CurrentDomain.BaseDirectory + @"\Styles\" + "StyleFile.xml").Elements("Theme").Count();
            defaultThemeIndex.ItemsSource = Enumerable.Range(1, themeCount);
            // Matched by value against the boxed ints. An index outside 1..themeCount leaves
            // nothing selected.
            defaultThemeIndex.SelectedItem = theme.DefaultThemeIndex;
            if (theme.ThemeType == 1)
            {
                defaultTheme.IsChecked = true;
            }
            else
            {
                customTheme.IsChecked = true;
                imagePath.Text = theme.ImagePath;
                boderColor.Text = theme.BoderColor.Color2Str();
                fillColor.Text = theme.FillColor.Color2Str();
            }
            return interval;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (UserParameter.CheckFirstRun(settingFile))
            {
                new Help().Show();
                new BootRunWindow().ShowDialog();
                // Cleared only after the boot-run dialog closes.
                UserParameter.SetFirstRunFalse(settingFile);
            }
            if (UserParameter.UpdateState(settingFile))
            {
                if (new UpdateWindow().ShowDialog() == true)
                {
                    // PinUpdate 替换程序文件后重新启动本程序
                    UserParameter.SetUpdate(settingFile);
                    // Close leads to Window_Closed, which shuts the whole application down,
                    // including the hidden PinInfo.
                    Close();
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            double interval;
            // An invalid interval returns before anything is saved, so all settings stay as they
            // were.
            if (!double.TryParse(intervalText.Text, out interval) || interval <= 0)
            {
                message.Text = "更换间隔必须是大于0的数字";
                return;
            }
            ThemeData theme = new ThemeData();
            if (defaultTheme.IsChecked == true)
            {
                theme.ThemeType = 1;
                theme.DefaultThemeIndex = (int)defaultThemeIndex.SelectedItem;
            }
            else
            {
                theme.ThemeType = 2;
                theme.ImagePath = imagePath.Text;
                theme.BoderColor = theme.Str2Color(boderColor.Text);
                theme.FillColor = theme.Str2Color(fillColor.Text);
            }
            UserParameter.SaveParameter(settingFile, interval, bgTypes, theme);
            UserParameter.SaveUpdateBG(settingFile, openUpdateBG.IsChecked, autoUpdateBG.IsChecked);
            // Setting Interval on a running DispatcherTimer restarts its countdown.
            changeTimer.Interval = TimeSpan.FromMinutes(interval);
            // The setter raises Pause or ReStart, which stops or starts changeTimer through
            // pinInfo_DesktopEvent.
            pinInfo.IsAutoUpdateBG = autoUpdateBG.IsChecked == true;
            message.Text = "已保存";
        }

        private void pinInfo_DesktopEvent(object sender, DesktopEventArgs e)
        {
            switch (e.DesktopBgState)
            {
                case DesktopState.Next:
                    ChangeDesktop();
                    break;
                case DesktopState.Pause:
                    changeTimer.Stop();
                    break;
                case DesktopState.ReStart:
                    changeTimer.Start();
                    break;
                case DesktopState.Set:
                    Show();
                    Activate();
                    break;
            }
        }

        private void topMostWin_TopMostEvent(object sender, TopMostEventArgs e)
        {
            // 鼠标移到屏幕顶端时，重新显示被 × 隐藏的 PinInfo
            pinInfo.Show();
        }

        private void changeTimer_Tick(object sender, EventArgs e)
        {
            ChangeDesktop();
        }

        #region 更换桌面
        private void ChangeDesktop()
        {
            // 同一时间只换一次，换图期间的“下一张”不理会
            if (changeDesktopBW.IsBusy)
                return;
            // The screen size is read here on the UI thread and passed in, because DoWork runs on
            // a pool thread.
            changeDesktopBW.RunWorkerAsync(new System.Drawing.Size(Convert.ToInt32(SystemParameters.PrimaryScreenWidth + 0.5),
                Convert.ToInt32(SystemParameters.PrimaryScreenHeight + 0.5)));
        }

        /// <summary>
        /// Rereads settings from the file instead of reading controls, so only saved settings
        /// apply.
        /// </summary>
        private void changeDesktopBW_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Drawing.Size screen = (System.Drawing.Size)e.Argument;
            string bgName = "bg.bmp";
            double interval = 0;
            List<BgType> bgtypes = new List<BgType>();
            ThemeData theme = new ThemeData();
            UserParameter.GetParameter(settingFile, ref interval, bgtypes, theme);
            // 192 is the display width of each picture; the 72 below is the DPI stored in the
            // bitmap.
            List<ImageDescription> images = DownloadImage.GetImages(bgtypes, PinPath.PinImageSavePath, 192);
            // Blocks this worker until the bitmap and pin info are written, so the wallpaper call
            // below finds the new file.
            DrawImage.ComposeImageAsync(images, screen.Width, screen.Height, PinPath.PinImageSavePath, bgName,
                72, 192,
                theme.ImagePath, theme.FillColor, theme.BoderColor);
            PinInfo.SystemParametersInfo(20, 0, PinPath.PinImageSavePath + bgName, 0x2);
        }

        /// <summary>
        /// Runs on the UI thread, which started the worker, so PinInfo can be updated directly.
        /// </summary>
        private void changeDesktopBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // 出错时也要结束 PinInfo 的等待状态
            pinInfo.RefleshNow();
        }
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Lets PinInfo's Closing handler allow the close instead of hiding the window.
            pinInfo.NeedClose = true;
            Application.Current.Shutdown();
        }
    }
}
