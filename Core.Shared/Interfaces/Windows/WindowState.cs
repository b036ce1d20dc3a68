/*
 * Window states; None is the first member and so the default value of a WindowState.
 */
namespace Core.Shared.Interfaces.Windows
{
    public enum WindowState
    {
        None,
        Normal,
        Minimized,
        Maximized
    }
}
