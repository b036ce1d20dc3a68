/*
 * Lets XAML switch off Alt+Space, Alt+F4 or Escape on a window, or make Escape close it, through
 * four attached properties. Each property's changed callback finds the window's entry in a static
 * list, creating it if needed, and copies the new value into that entry. Creating an entry hooks
 * KeyDown and Closed on the window. OnKeyDown reads the entry to decide whether to mark a key
 * handled or to close the window. OnWindowClosed unhooks the window and drops its entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Core.Shared.Presentation.Windows;

namespace Core.Shared.Presentation.Behavior {
	public static class KeyBehavior {
		/// <summary>
		/// Per-window copy of the settings, where null means the value never reached its callback.
		/// WPF raises the callback only when the value changes, so a window that sets AllowEscape
		/// to its default true keeps null here, and no rule applies to that key.
		/// </summary>
		private class WindowDetails : Empty {
			public Window Window { get; set; }
			public bool? AllowAltSpace { get; set; }
			public bool? AllowAltF4 { get; set; }
			public bool? CloseOnEscape { get; set; }
			public bool? AllowEscape { get; set; }
		}

		/// <summary>
		/// Shared by all windows. An entry lives from the first property change on a window until
		/// that window closes.
		/// </summary>
		private static List<WindowDetails> AllWindowDetails { get; } = new List<WindowDetails>();

		public static DependencyProperty AllowAltSpaceProperty { get; } = DependencyProperty.RegisterAttached(
			"AllowAltSpace",
			typeof(bool),
			typeof(KeyBehavior),
			new UIPropertyMetadata(true, AllowAltSpaceChanged));

		public static DependencyProperty AllowAltF4Property { get; } = DependencyProperty.RegisterAttached(
			"AllowAltF4",
			typeof(bool),
			typeof(KeyBehavior),
			new UIPropertyMetadata(true, AllowAltF4Changed));

		public static DependencyProperty CloseOnEscapeProperty { get; } = DependencyProperty.RegisterAttached(
			"CloseOnEscape",
			typeof(bool),
			typeof(KeyBehavior),
			new UIPropertyMetadata(false, CloseOnEscapeChanged));

		public static DependencyProperty AllowEscapeProperty { get; } = DependencyProperty.RegisterAttached(
			"AllowEscape",
			typeof(bool),
			typeof(KeyBehavior),
			new UIPropertyMetadata(true, AllowEscapeChanged));

		public static bool GetAllowAltSpace(FrameworkElement obj) {
			return (bool)obj.GetValue(AllowAltSpaceProperty);
		}
		public static void SetAllowAltSpace(FrameworkElement obj, bool value) {
			obj.SetValue(AllowAltSpaceProperty, value);
		}

		public static bool GetAllowAltF4(FrameworkElement obj) {
			return (bool)obj.GetValue(AllowAltF4Property);
		}
		public static void SetAllowAltF4(FrameworkElement obj, bool value) {
			obj.SetValue(AllowAltF4Property, value);
		}

		public static bool GetCloseOnEscape(FrameworkElement obj) {
			return (bool)obj.GetValue(CloseOnEscapeProperty);
		}
		public static void SetCloseOnEscape(FrameworkElement obj, bool value) {
			obj.SetValue(CloseOnEscapeProperty, value);
		}

		public static bool GetAllowEscape(FrameworkElement obj) {
			return (bool)obj.GetValue(AllowEscapeProperty);
		}
		public static void SetAllowEscape(FrameworkElement obj, bool value) {
			obj.SetValue(AllowEscapeProperty, value);
		}

		/// <summary>
		/// Matches by Equals on the window. A miss yields an entry whose IsEmpty is set. Only with
		/// createNewWhenNotFound is a real entry made, hooked and stored, so each window is
		/// subscribed once.
		/// </summary>
		private static WindowDetails FindWindowDetails(Window window, bool createNewWhenNotFound) {
			var windowDetails = AllWindowDetails.FirstOrEmpty(item => item.Window.Equals(window));
			if (windowDetails.IsEmpty && createNewWhenNotFound) {
				windowDetails = new WindowDetails { Window = window };
				SubscribeTo(windowDetails.Window);
				AllWindowDetails.Add(windowDetails);
			}

			return windowDetails;
		}

		private static void AllowAltSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Elements that are not windows are ignored, so the property has no effect on them.
			var window = d as Window;
			if (window == null) {
				return;
			}

			WindowDetails windowDetails = FindWindowDetails(window, true);
			windowDetails.AllowAltSpace = (bool)e.NewValue;
		}
		private static void AllowAltF4Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var window = d as Window;
			if (window == null) {
				return;
			}

			WindowDetails windowDetails = FindWindowDetails(window, true);
			windowDetails.AllowAltF4 = (bool)e.NewValue;
		}

		private static void CloseOnEscapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var window = d as Window;
			if (window == null) {
				return;
			}

			WindowDetails windowDetails = FindWindowDetails(window, true);
			windowDetails.CloseOnEscape = (bool)e.NewValue;
		}

		private static void AllowEscapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var window = d as Window;
			if (window == null) {
				return;
			}

			WindowDetails windowDetails = FindWindowDetails(window, true);
			windowDetails.AllowEscape = (bool)e.NewValue;
		}

		private static void SubscribeTo(Window window) {
			window.KeyDown += OnKeyDown;
			window.Closed += OnWindowClosed;
		}

		private static void UnSubscribeFrom(Window window) {
			window.KeyDown -= OnKeyDown;
			window.Closed -= OnWindowClosed;
		}

		private static void OnKeyDown(object sender, KeyEventArgs keyEventArgs) {
			var window = sender as Window;
			if (window == null) {
				return;
			}

			WindowDetails windowDetails = FindWindowDetails(window, false);
			if (windowDetails.IsEmpty) {
				return;
			}

			// The branches are tried in order and only the first match acts. A non-null value sets
			// Handled to true when the key is disallowed and to false when it is allowed. The
			// close branch is reached only while AllowEscape is null, so with AllowEscape false
			// and CloseOnEscape true, Escape is marked handled and the window stays open.
			if (windowDetails.AllowAltSpace != null && keyEventArgs.IsAltSpacePressed()) {
				keyEventArgs.Handled = (windowDetails.AllowAltSpace == false);
			}
			else if (windowDetails.AllowAltF4 != null && keyEventArgs.IsAltF4Pressed()) {
				keyEventArgs.Handled = (windowDetails.AllowAltF4 == false);
			}
			else if (windowDetails.AllowEscape != null && keyEventArgs.IsEscapePressed()) {
				keyEventArgs.Handled = (windowDetails.AllowEscape == false);
			}
			else if (windowDetails.CloseOnEscape == true && keyEventArgs.IsEscapePressed()) {
				window.Close();
			}
		}

		private static void OnWindowClosed(object sender, EventArgs eventArgs) {
			var window = sender as Window;
			if (window == null) {
				return;
			}

			WindowDetails windowDetails = FindWindowDetails(window, false);
			if (windowDetails.IsEmpty) {
				return;
			}

			// Unhooking and removing the entry keeps the static list from holding closed windows
			// and their handlers.
			UnSubscribeFrom(windowDetails.Window);
			AllWindowDetails.Remove(windowDetails);
		}
	}
}
