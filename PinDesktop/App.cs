/*
 * Main creates the App, uses InitializeComponent to hook the Exit handler and set MainWindow.xaml
 * as the start window, then Run blocks until shutdown.
 */
using System;
using System.Windows;

namespace PinDesktop
{
    public class App : Application
    {
        private void Pin_Exit(object sender, ExitEventArgs e)
        {
            Shutdown();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            Exit += this.Pin_Exit;
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            App app = new App();
            // This must come before Run, so StartupUri is already set when startup opens the first
            // window.
            app.InitializeComponent();
            app.Run();
        }
    }
}
