/*
 * Window base class that mirrors a TopMost attached property onto Topmost, maps an IFullscreen
 * data context's Fullscreen flag onto WindowState, and, once loaded, hooks the message procedure
 * so a Blocked window answers one message with MA_NOACTIVATE. Handlers added in the constructor,
 * on data-context change and on load are released in OnClosed. Its explicit IShowDialog members
 * refuse an already visible window and call PrepareShow before Show or ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Utilities.Extensions;
using Core.Shared.Interfaces.Windows;
using System.ComponentModel;
using WindowState = System.Windows.WindowState;

namespace Core.Shared.Presentation.Dialogs
{
	public class WindowEx : Presentation.Windows.SystemMenuWindow, IShowDialog
    {
		/// <summary>
		/// Defaults to false; its change callback casts the target to WindowEx, so it may only be
		/// set on WindowEx instances.
		/// </summary>
		public static readonly DependencyProperty TopMostProperty = DependencyProperty.RegisterAttached("TopMost", typeof(bool), typeof(WindowEx),
			new UIPropertyMetadata(false, OnTopMostChanged));

		public static bool GetTopMost(DependencyObject obj)
		{
			return (bool)obj.GetValue(TopMostProperty);
		}

		public static void SetTopMost(DependencyObject obj, bool value)
		{
			obj.SetValue(TopMostProperty, value);
		}

        private HwndSource HwndSource { get; set; }

        private IDisposable FullscreenSubscription { get; set; }

        /// <summary>
        /// When true, WndProc answers message 0x21 itself with MA_NOACTIVATE.
        /// </summary>
        public bool Blocked{ get; set; } = false;

        public WindowEx()
        {
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Closed += OnClosed;
        }

        /// <summary>
        /// Drops the previous subscription first so an old context stops driving this window; a new
        /// context must implement both IFullscreen and INotifyPropertyChanged to be watched.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FullscreenSubscription?.Dispose();
            FullscreenSubscription = null;
            if (e.NewValue is IFullscreen fullscreen &&
                fullscreen is INotifyPropertyChanged fullscreenChanged)
            {
                FullscreenSubscription = fullscreenChanged.AssociatePropertyChanged(nameof(IFullscreen.Fullscreen), _ => OnToggleFullscreen(fullscreen));
            }
        }

        private void OnToggleFullscreen(IFullscreen fullscreen)
        {
            // Fullscreen true maximizes the window; false restores it to Normal.
            WindowState = fullscreen.Fullscreen ? WindowState.Maximized : WindowState.Normal;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The window handle exists only after the window is shown, hence the hook is added on
            // Loaded; FromHwnd can yield null, which the null checks allow.
            HwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            HwndSource?.AddHook(WndProc);
        }

        /// <summary>
        /// Undoes every subscription and the message hook so the closed window keeps no handlers
        /// alive.
        /// </summary>
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            DataContextChanged -= OnDataContextChanged;
            Closed -= OnClosed;
            Loaded -= OnLoaded;
            FullscreenSubscription?.Dispose();
            FullscreenSubscription = null;
            HwndSource?.RemoveHook(WndProc);
            HwndSource = null;
        }

		private static void OnTopMostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WindowEx window = (WindowEx)d;
			window.Topmost = (bool)e.NewValue;
		}

        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any other message, or this one while not Blocked, is left unhandled with a zero
            // result.
            if (msg == 0x21 && Blocked)
            {
                handled = true;
                const int MA_NOACTIVATE = 3;
                return new IntPtr(MA_NOACTIVATE);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Override to prepare state just before either show path.
        /// </summary>
        protected virtual void PrepareShow()
        {
        }

        bool IShowDialog.ShowWithoutBlocking()
        {
            if (IsVisible)
                return false;

            PrepareShow();
            Show();
            return true;
        }

        bool? IShowDialog.ShowAndBlock()
        {
            if (IsVisible)
                return false;

            PrepareShow();
            return ShowDialog();
        }
	}
}
