/*
 * Converts between the shared WindowState enum and WPF's, and measures an element's rectangle on
 * screen. None has no WPF counterpart and becomes Normal, so a round trip turns None into Normal.
 * Any unlisted value throws in either direction.
 */
using System;
using System.Windows;

// ReSharper disable once CheckNamespace
public static class WindowsExtensions
{
    public static WindowState ToWPFWindowState(this Core.Shared.Interfaces.Windows.WindowState windowState)
    {
        switch (windowState)
        {
            case Core.Shared.Interfaces.Windows.WindowState.None:
            case Core.Shared.Interfaces.Windows.WindowState.Normal:
                return WindowState.Normal;
            case Core.Shared.Interfaces.Windows.WindowState.Minimized:
                return WindowState.Minimized;
            case Core.Shared.Interfaces.Windows.WindowState.Maximized:
                return WindowState.Maximized;
            default:
                throw new ArgumentOutOfRangeException(nameof(windowState), windowState, null);
        }
    }

    public static Core.Shared.Interfaces.Windows.WindowState FromWPFWindowState(this WindowState windowState)
    {
        switch (windowState)
        {
            case WindowState.Normal:
                return Core.Shared.Interfaces.Windows.WindowState.Normal;
            case WindowState.Minimized:
                return Core.Shared.Interfaces.Windows.WindowState.Minimized;
            case WindowState.Maximized:
                return Core.Shared.Interfaces.Windows.WindowState.Maximized;
            default:
                throw new ArgumentOutOfRangeException(nameof(windowState), windowState, null);
        }
    }

    public static Rect GetClientArea(this FrameworkElement frameworkElement)
    {
        // PointToScreen gives the element's top-left in screen coordinates and throws if the
        // element is not connected to a presentation source. The size comes from ActualWidth and
        // ActualHeight, which are zero before layout.
        var location = frameworkElement.PointToScreen(new Point(0, 0));
        return new Rect(new Point(location.X, location.Y), new Size(frameworkElement.ActualWidth, frameworkElement.ActualHeight));
    }
}
