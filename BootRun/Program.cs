using System;
using System.IO;
using Microsoft.Win32;

namespace BootRun
{
    /// <summary>
    /// 设置 PinDesktop 开机启动。
    /// 写 HKEY_LOCAL_MACHINE 需要管理员权限，所以由 Uac.UacValidate 提权启动。
    /// </summary>
    class Program
    {
        static void Main()
        {
            // 同一目录下的 PinDesktop.exe，加引号以便路径中有空格
            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PinDesktop.exe");
            using (RegistryKey run = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                run.SetValue("PinDesktop", "\"" + exePath + "\"");
            }
        }
    }
}
