/*
 * A topmost strip centred at the very top of the primary screen that reports when the mouse enters
 * it. Subscribers to TopMostEvent receive a TopMostEventArgs whose flag is true on every entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PinDesktop
{
    public class TopMostEventArgs : EventArgs
    {
        public TopMostEventArgs(bool isTopmost)
        {
            isTopMost = isTopmost;
        }
        public bool isTopMost { get; private set; }
    }
    /// <summary>
    /// TopMostWin.xaml 的交互逻辑
    /// </summary>
    public partial class TopMostWin : Window
    {
        // 定义一个事件

        public event EventHandler<TopMostEventArgs> TopMostEvent;
        public TopMostWin()
        {
            InitializeComponent();
            this.Topmost = true;
            // 设置顶部窗口位置
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            this.Top = 0;
        }

       
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // Raising the event with no subscribers would throw NullReferenceException, so it is
            // skipped then.
            if (this.TopMostEvent != null)
            {
                this.TopMostEvent(this, new TopMostEventArgs(true));
            }
        }

    }
}
