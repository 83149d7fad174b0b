using System.Windows.Forms;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;

namespace PinDesktop
{
    /// <summary>
    /// Slideshow commands; values follow declaration order, starting at zero.
    /// </summary>
    public enum DesktopState
    {
        Next,
        Pause,
        ReStart,
        Set
    }
}
