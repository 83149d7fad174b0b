using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace PinDesktop.Tests
{
    public class BootRunTests
    {
        [Fact]
        public void BootRunRegistersPinDesktopToStartWithWindows()
        {
            Assembly.Load("BootRun").EntryPoint.Invoke(null, null);

            using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                string value = (string)run.GetValue("PinDesktop");
                Assert.StartsWith("\"", value);
                Assert.EndsWith("PinDesktop.exe\"", value);
                Assert.True(File.Exists(value.Trim('"')));
            }
        }
    }
}
