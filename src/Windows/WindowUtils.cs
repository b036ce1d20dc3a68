/*
 * Window helpers: key tests for keyboard events, restoring a saved placement with fallbacks,
 * topmost handling and reading the system DPI scale. ApplyPlacement falls back to
 * ApplyDefaultPlacement whenever the saved bounds are empty or too little of them lies on the
 * screens. It restores the saved state through ToWPFWindowState.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Core.Shared.Interfaces.Windows;

namespace Core.Shared.Presentation.Windows
{
    public static class WindowUtils
    {
        public static bool IsAltSpacePressed(this KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey. The
            // modifier test is exact, so Ctrl+Alt+Space does not match.
            return e.SystemKey == Key.Space && Keyboard.Modifiers == ModifierKeys.Alt;
        }

        public static bool IsAltF4Pressed(this KeyEventArgs e)
        {
            return e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt;
        }

        public static bool IsEscapePressed(this KeyEventArgs e)
        {
            return e.Key == Key.Escape;
        }

        public static bool IsRightOrDownOrTabPressed(KeyEventArgs e)
        {
            // Arrow keys match with any modifiers, but Tab matches only with none. The counterpart
            // below accepts Tab only with Shift alone.
            return e.Key == Key.Right || e.Key == Key.Down || (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None);
        }

        public static bool IsLeftOrUpOrShiftTabPressed(KeyEventArgs e)
        {
            return e.Key == Key.Left || e.Key == Key.Up || (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift);
        }

        public static void ApplyPlacement(this Window window, Rect bounds, Core.Shared.Interfaces.Windows.WindowState windowState, Size minimumSize)
        {
            if (bounds.IsEmpty)
            {
                window.ApplyDefaultPlacement(minimumSize);
                return;
            }

            // The virtual screen spans all monitors. Example: with a minimum width of 400, bounds
            // from x 1800 to 2200 on a single 1920-wide screen leave 120 visible, so the default
            // placement is used.
            var intersected = Rect.Intersect(new Rect(new Point(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop),
                new Size(SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight)),
                        bounds);
            if (intersected.IsEmpty || intersected.Width < minimumSize.Width || intersected.Height < minimumSize.Height)
            {
                window.ApplyDefaultPlacement(minimumSize);
                return;
            }

            window.Left = bounds.Left;
            window.Top = bounds.Top;
            window.Width = bounds.Width;
            window.Height = bounds.Height;
            // The state is applied after the next layout pass rather than immediately, and the
            // handler removes itself so this happens once.
            EventHandler layoutUpdated = null;
            layoutUpdated = (sender, args) =>
            {
                window.LayoutUpdated -= layoutUpdated;
                window.WindowState = windowState.ToWPFWindowState();
            };
            window.LayoutUpdated += layoutUpdated;
        }

        public static void ApplyDefaultPlacement(this Window window, Size size)
        {
            // Places the window at screen origin 0,0 with the given size, leaving WindowState as
            // it is.
            window.Left = 0;
            window.Top = 0;
            window.Width = size.Width;
            window.Height = size.Height;
        }

        public static void ApplyTopMost(this Window window, bool topMost)
        {
            // While a debugger is attached the window is never topmost, whatever is requested.
            window.Topmost = topMost && !Debugger.IsAttached;
        }

        public static (double dpiScaleFactorX, double dpiScaleFactorY) GetDpiScaleFactor()
        {
            // Reads non-public static SystemParameters properties through reflection. GetProperty
            // returns null if a property is absent, and the casts expect int values.
            var dpiXProperty = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            var dpiYProperty = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);

            var dpiX = (int)dpiXProperty.GetValue(null, null);
            var dpiY = (int)dpiYProperty.GetValue(null, null);

            // 96 DPI is scale 1.0; 144 DPI gives 1.5.
            return (dpiX / 96.0, dpiY / 96.0);
        }
    }
}
