/*
 * Holds a background type label, a checked flag and a URL.
 */
using System;

namespace PinDesktop
{
    public class BgType
    {
        public string Type { get; set; }

        public bool IsChecked { get; set; }

        public string Url { get; set; }
    }
}
