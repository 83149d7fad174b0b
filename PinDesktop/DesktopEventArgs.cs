/*
 * Event data that carries one DesktopState value, set by the constructor and read-only to other
 * code.
 */
using System;


namespace PinDesktop
{
    public class DesktopEventArgs : EventArgs
    {
        public DesktopEventArgs(DesktopState state)
        {
            DesktopBgState = state;
        }

        public DesktopState DesktopBgState { get; private set; }
    }
}
