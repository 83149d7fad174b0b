/*
 * Defines four named desktop states; no behaviour is attached here.
 */
namespace PinDesktop
{
    public enum DesktopState
    {
        Next,
        Pause,
        ReStart,
        Set
    }
}
