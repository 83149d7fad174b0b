/*
 * Applies a downloaded update when the window is built: the constructor kills running PinDesktop
 * processes, moves files from the per-user update folder into the program directory, sets
 * NeedUpdate to false in the client XML, then runs setup.exe or restarts PinDesktop. UpdateFile
 * sets the reinstall flag that picks between those two paths, so it must run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.Diagnostics;

namespace PinUpdate
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        string SoftWarePath = "";  //当前软件目录下
        string UpdatePath = "";        //下载后，临时目录
        string xmlname;
        bool reinstall = false;

        public MainWindow()
        {
            InitializeComponent();
            SoftWarePath = AppDomain.CurrentDomain.BaseDirectory;
            UpdatePath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PinDesktop\Update\";
            xmlname = UpdatePath + "UpdateFileListClient.xml";

            if (!UpdateFile("PinDesktop"))
            {
                MessageBox.Show("更新失败。");
            }

            if (reinstall)
            {
                ReInstall();
            }
            else
            {
                ReStart();
            }
        }

        private bool UpdateFile(string exename)
        {
            try
            {
                Process[] myprocess = Process.GetProcessesByName(exename);
                foreach (Process thisproc in myprocess)
                {
                    thisproc.Kill();
                }

                // Polls up to 20 times at 500 ms, about 10 seconds, for the processes to exit,
                // then carries on either way.
                for (int i = 0; i < 20; i++)
                {
                    Thread.Sleep(500);
                    if (Process.GetProcessesByName(exename).Length == 0)
                    {
                        break;
                    }
                }

                DirectoryInfo root = new DirectoryInfo(UpdatePath);

                // The list is loaded before any file moves, so a missing or broken XML throws into
                // the catch and returns false with nothing copied.
                XElement elements = XElement.Load(xmlname);

                if (root.Exists)
                {
                    foreach (FileInfo item in root.GetFiles())
                    {
                        // setup.exe only sets the flag and stays in the update folder, where
                        // ReInstall looks for it.
                        if (item.Name.ToLower() == "setup.exe")
                        {
                            reinstall = true;
                            continue;
                        }
                        else if (item.Name == "PinUpdate.exe" || item.Name == "UpdateFileListClient.xml")
                        {
                            continue;
                        }

                        // Each file is copied, then deleted. If one copy throws, earlier files are
                        // already moved and NeedUpdate keeps its old value.
                        File.Copy(item.FullName, SoftWarePath + item.Name, true);
                        File.Delete(item.FullName);
                    }
                }
                // A missing Update element makes node null, so the next line throws and the method
                // returns false.
                XElement node = elements.Element("Update");
                node.SetAttributeValue("NeedUpdate", "false");
                elements.Save(xmlname);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReInstall()
        {
            string InstallPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PinDesktop\Update\setup.exe";
            if (File.Exists(InstallPath))
            {
                Process.Start(InstallPath);
            }
            Thread.Sleep(500);
            // 在构造函数中调用，窗口显示后再关闭
            Dispatcher.BeginInvoke(new Action(Close));
        }

        private void ReStart()
        {
            try
            {
                // Waits up to about 10 seconds for PinDesktop.exe to appear. Process.Start is
                // tried even if it never does, and a failure only shows the message.
                for (int i = 0; i < 20; i++)
                {
                    Thread.Sleep(500);
                    if (File.Exists(SoftWarePath + "PinDesktop.exe"))
                    {
                        break;
                    }
                }
                Process.Start(SoftWarePath + "PinDesktop.exe");
            }
            catch (Exception)
            {
                MessageBox.Show("无法启动 PinDesktop.exe，请手动启动。");
            }
            // 在构造函数中调用，窗口显示后再关闭
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
