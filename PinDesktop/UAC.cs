using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

namespace PinDesktop
{
    /// <summary>
    /// UAC帮助类
    /// </summary>
    public static class Uac
    {
        /// <summary>
        /// 检测当前用户是否具有管理员权限
        /// </summary>
        /// <returns></returns>
        public static bool IsAdmin()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            WindowsPrincipal wp = new WindowsPrincipal(wi);
            // Checks the current process token, so an administrator running without elevation
            // under UAC gets false.
            return wp.IsInRole(WindowsBuiltInRole.Administrator);
        }
        /// <summary>
        /// 以UAC的方式重启程序
        /// </summary>
        /// <param name="filename">应用程序的绝对路径</param>
        /// <returns>程序是否已启动</returns>
        public static bool UacValidate(string filename)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.FileName = filename;
            // The "runas" verb asks Windows for elevation and starts a new process. This process
            // keeps running.
            startInfo.Verb = "runas";
            try
            {
                Process.Start(startInfo);
                return true;
            }
            catch (Win32Exception)
            {
                // Declining the UAC prompt raises Win32Exception; the user sees this message and
                // the caller gets false.
                MessageBox.Show(Properties.Resources.NoAdminPrivileges, Properties.Resources.NoAdminPrivilegesTitle);
                return false;
            }
        }
    }
}
