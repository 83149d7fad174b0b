using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


namespace PinDesktop
{
    public class PinInfomation
    {
        /// <summary>
        /// Holds the time the layout was composed.
        /// </summary>
        public DateTime Version{get;set;}
        public List<ImageDescription> PinImages{get;set;}

    }
}
