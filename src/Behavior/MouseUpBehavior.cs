using System.Windows;
using System.Windows.Input;

namespace Core.Shared.Presentation.Behavior {
	/// <summary>
	/// Runs the attached command on MouseUp, passing the element as the parameter.
	/// </summary>
	public static class MouseUpBehavior {
		public static DependencyProperty MouseUpCommandProperty { get; } = DependencyProperty.RegisterAttached(
			"MouseUpCommand",
			typeof(ICommand),
			typeof(MouseUpBehavior),
			new FrameworkPropertyMetadata(MouseUpCommandChanged));

		/// <summary>
		/// The handler is attached when the command goes from null to a value and detached when it
		/// goes back to null, so swapping commands keeps a single subscription.
		/// </summary>
		private static void MouseUpCommandChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e) {
			if (e.OldValue == null && e.NewValue != null) ((FrameworkElement)d).MouseUp += OnMouseUp;
			if (e.OldValue != null && e.NewValue == null) ((FrameworkElement)d).MouseUp -= OnMouseUp;
		}

		private static void OnMouseUp(object sender,
			MouseButtonEventArgs e) {
			var element = (FrameworkElement)sender;

			ICommand mouseUpCommand = GetMouseUpCommand(element);
			if (mouseUpCommand.CanExecute(element)) {
				mouseUpCommand.Execute(element);
			}
		}

		public static void SetMouseUpCommand(UIElement element,
			ICommand value) {
			element.SetValue(MouseUpCommandProperty, value);
		}

		public static ICommand GetMouseUpCommand(UIElement element) {
			return (ICommand)element.GetValue(MouseUpCommandProperty);
		}
	}
}
