/*
 * Adds attached selection helpers to WPF selectors and data grids. A right-click on a grid cell's
 * text writes a SelectedCellModel holding the column header and the trimmed cell text.
 * ShowFirstItem, ShowLastItem, ShowSelectedItem and ClearSelection act as one-shot triggers: each
 * queues its work on the dispatcher and then resets itself to false, so setting it to true again
 * fires it again. ImplicitFocus decides whether the Show triggers focus the selector first.
 * SelectedItemsChangedHandler passes a grid's SelectedItems to a command on every selection
 * change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Core.Shared.Presentation.Models;
using Core.Shared.Utilities;

namespace Core.Shared.Presentation.Behavior
{
	public static class SelectorBehavior
	{
		/// <summary>
		/// Held weakly, so a closed grid is not kept alive.
		/// </summary>
		private static ConditionalWeakTable<DataGrid, object> Subscriptions { get; } = new ConditionalWeakTable<DataGrid, object>();

		#region SelectedCell
		public static DependencyProperty SelectedCellProperty { get; } = DependencyProperty.RegisterAttached(
			"SelectedCell",
			typeof(SelectedCellModel),
			typeof(SelectorBehavior),
			new UIPropertyMetadata(null, SelectedCellChanged));

		public static SelectedCellModel GetSelectedCell(DependencyObject obj)
		{
			return (SelectedCellModel)obj.GetValue(SelectedCellProperty);
		}

		public static void SetSelectedCell(DependencyObject obj, SelectedCellModel value)
		{
			obj.SetValue(SelectedCellProperty, value);
		}

		/// <summary>
		/// Every SelectedCell change lands here, including the right-click handler's own writes.
		/// The table check hooks each grid only once. A grid whose value never moves off the null
		/// default is never hooked.
		/// </summary>
		private static void SelectedCellChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var dataGrid = obj as DataGrid;
			if (dataGrid == null) return;

			if (Subscriptions.TryGetValue(dataGrid, out _)) return;

			Subscriptions.Add(dataGrid, null);
			dataGrid.DataContextChanged += OnDataContextChanged;
			dataGrid.MouseRightButtonUp += OnDataGridMouseRightButtonUp;
		}

		/// <summary>
		/// Any DataContext change unhooks both handlers and forgets the grid. Right-click capture
		/// then stops until SelectedCell changes again and re-registers it.
		/// </summary>
		private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var dataGrid = sender as DataGrid;
			if (dataGrid == null) return;

			if (!Subscriptions.TryGetValue(dataGrid, out _)) return;

			dataGrid.DataContextChanged -= OnDataContextChanged;
			dataGrid.MouseRightButtonUp -= OnDataGridMouseRightButtonUp;
			Subscriptions.Remove(dataGrid);
		}

		/// <summary>
		/// Each right-click writes a value. It writes the Empty instance unless the pointer is over
		/// a cell's TextBlock with usable header text.
		/// </summary>
		private static void OnDataGridMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			var dataGrid = sender as DataGrid;
			if (dataGrid == null) return;
		
			var snapshot = Empty<SelectedCellModel>.Instance;

			// Mouse.DirectlyOver is the element under the pointer when the button is released.
			// Right-clicking a cell's padding instead of its text therefore gives the empty
			// snapshot.
			if (Mouse.DirectlyOver is TextBlock textBlock &&
				textBlock.Parent != null &&
				textBlock.TryGetDataGridCell(out var cell))
			{
				// A column with no Header falls back to its HeaderTemplate and looks up an element
				// named Header. LoadContent builds a new copy of the template content, separate
				// from the header shown on screen.
				var header = cell.Column.Header;
				if (header == null &&
					cell.Column.HeaderTemplate != null &&
					cell.Column.HeaderTemplate.LoadContent() is FrameworkElement hostingElement)
				{
					// Headertext inside of Header is called: `Header`
					header = hostingElement.FindName("Header");
				}

				// Only string, TextBlock, TextBox and Label headers give text. Any other header
				// type returns null, which keeps the empty snapshot.
				var headerAsString = ControlContentToString(header);
				if (!headerAsString.IsNullOrEmpty())
				{
					snapshot = new SelectedCellModel(headerAsString, textBlock.Text.Trim());
				}
			}

			SetSelectedCell(dataGrid, snapshot);
		}

		private static string ControlContentToString(object headerControl)
		{
			switch (headerControl)
			{
				case string stringHeader:
					return stringHeader;
				case TextBlock textBlock:
					return textBlock.Text;
				case TextBox textBox:
					return textBox.Text;
				case Label label:
					return label.Content.ToString();
			}

			return null;
		}
		#endregion SelectedCell

		#region ShowFirstItem
		public static DependencyProperty ShowFirstItemProperty { get; } = DependencyProperty.RegisterAttached(
			"ShowFirstItem",
			typeof(bool),
			typeof(SelectorBehavior),
			new UIPropertyMetadata(false, OnShowFirstItemChanged));

		public static bool GetShowFirstItem(Selector selector)
		{
			return (bool)selector.GetValue(ShowFirstItemProperty);
		}

		public static void SetShowFirstItem(Selector selector, bool value)
		{
			selector.SetValue(ShowFirstItemProperty, value);
		}

		/// <summary>
		/// Acts only on a change to true. With no items it only resets the flag. The reset runs
		/// inside queued work, so a bound source sees true and then false. Without the reset, the
		/// next true would not be a change and would not fire.
		/// </summary>
		private static void OnShowFirstItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is Selector selector)) return;
			if (!(e.NewValue is bool newValue)) return;
			if (!newValue) return;

			if (selector.Items.Count == 0)
			{
				selector.Dispatcher.Post(() =>
				{
					SetShowFirstItem(selector, false);
				});
				return;
			}

			selector.Dispatcher.Post(() =>
			{
				// Focusing before the scroll can make IsKeyboardFocusWithin true, which lets the
				// DataGrid branch below run.
				if (GetImplicitFocus(selector))
				{
					selector.Focus();
				}

				selector.ScrollIntoView(selector.Items[0]);

				if (selector.IsKeyboardFocusWithin && selector is DataGrid dataGrid)
				{
					dataGrid.FocusCell();
				}

				SetShowFirstItem(selector, false);
			});
		}
		#endregion ShowFirstItem

		#region ShowLastItem
		public static DependencyProperty ShowLastItemProperty { get; } = DependencyProperty.RegisterAttached(
			"ShowLastItem",
			typeof(bool),
			typeof(SelectorBehavior),
			new UIPropertyMetadata(false, OnShowLastItemChanged));

		public static bool GetShowLastItem(Selector selector)
		{
			return (bool)selector.GetValue(ShowLastItemProperty);
		}

		public static void SetShowLastItem(Selector selector, bool value)
		{
			selector.SetValue(ShowLastItemProperty, value);
		}

		/// <summary>
		/// Follows the same one-shot pattern as ShowFirstItem but targets index Count - 1. For
		/// example, with five items it scrolls to Items[4]. The count is read again when the queued
		/// work runs.
		/// </summary>
		private static void OnShowLastItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is Selector selector)) return;
			if (!(e.NewValue is bool newValue)) return;
			if (!newValue) return;

			if (selector.Items.Count == 0)
			{
				selector.Dispatcher.Post(() =>
				{
					SetShowLastItem(selector, false);
				});
				return;
			}

			selector.Dispatcher.Post(() =>
			{
				if (GetImplicitFocus(selector))
				{
					selector.Focus();
				}

				selector.ScrollIntoView(selector.Items[selector.Items.Count - 1]);

				if (selector.IsKeyboardFocusWithin && selector is DataGrid dataGrid)
				{
					dataGrid.FocusCell();
				}

				SetShowLastItem(selector, false);
			});
		}
		#endregion ShowLastItem

		#region ShowSelectedItem
		public static DependencyProperty ShowSelectedItemProperty { get; } = DependencyProperty.RegisterAttached(
			"ShowSelectedItem",
			typeof(bool),
			typeof(SelectorBehavior),
			new UIPropertyMetadata(false, OnShowSelectedItemChanged));

		public static bool GetShowSelectedItem(Selector selector)
		{
			return (bool)selector.GetValue(ShowSelectedItemProperty);
		}

		public static void SetShowSelectedItem(Selector selector, bool value)
		{
			selector.SetValue(ShowSelectedItemProperty, value);
		}

		private static void OnShowSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is Selector selector)) return;
			if (!(e.NewValue is bool newValue)) return;
			if (!newValue) return;

			// IndexOf returns -1 when SelectedItem is null or is not in Items. In either case the
			// trigger only resets itself.
			if (selector.Items.IndexOf(selector.SelectedItem) == -1)
			{
				selector.Dispatcher.Post(() =>
				{
					SetShowSelectedItem(selector, false);
				});
				return;
			}

			selector.Dispatcher.Post(() =>
			{
				if (GetImplicitFocus(selector))
				{
					selector.Focus();
				}

				selector.ScrollToCenterOfView(selector.SelectedItem);

				if (selector.IsKeyboardFocusWithin && selector is DataGrid dataGrid)
				{
					dataGrid.FocusCell();
				}

				SetShowSelectedItem(selector, false);
			});
		}
		#endregion ShowSelectedItem

		#region ClearSelection
		public static DependencyProperty ClearSelectionProperty { get; } = DependencyProperty.RegisterAttached(
			"ClearSelection",
			typeof(bool),
			typeof(SelectorBehavior),
			new UIPropertyMetadata(false, OnClearSelectionChanged));

		public static bool GetClearSelection(DependencyObject element)
		{
			return (bool)element.GetValue(ClearSelectionProperty);
		}

		public static void SetClearSelection(DependencyObject element, bool value)
		{
			element.SetValue(ClearSelectionProperty, value);
		}
		#endregion ClearSelection

		#region ImplicitFocus

		/// <summary>
		/// Only the three Show triggers read this. It has no change callback, so a new value takes
		/// effect at the next trigger.
		/// </summary>
		public static DependencyProperty ImplicitFocusProperty { get; } = DependencyProperty.RegisterAttached(
			"ImplicitFocus",
			typeof(bool),
			typeof(SelectorBehavior),
			new UIPropertyMetadata(false));

		public static bool GetImplicitFocus(DependencyObject element)
		{
			return (bool)element.GetValue(ImplicitFocusProperty);
		}

		public static void SetImplicitFocus(DependencyObject element, bool value)
		{
			element.SetValue(ImplicitFocusProperty, value);
		}

		/// <summary>
		/// Only a DataGrid reacts, although the accessors accept any element. The grid is focused
		/// before UnselectAll, and the flag resets in the same queued step.
		/// </summary>
		private static void OnClearSelectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is DataGrid dataGrid)) return;
			if (!(e.NewValue is bool newValue)) return;
			if (!newValue) return;

			dataGrid.Dispatcher.Post(() =>
			{
				dataGrid.Focus();
				dataGrid.UnselectAll();

				SetClearSelection(sender, false);
			});
		}
		#endregion ImplicitFocus

		#region SelectedItemsChangedHandler
		public static DependencyProperty SelectedItemsChangedHandlerProperty { get; } = DependencyProperty.RegisterAttached(
			"SelectedItemsChangedHandler",
			typeof(ICommand),
			typeof(SelectorBehavior),
			new FrameworkPropertyMetadata(OnSelectedItemsChangedHandlerChanged));

		/// <summary>
		/// Both accessors reject a null element with ArgumentNullException before calling GetValue
		/// or SetValue.
		/// </summary>
		public static ICommand GetSelectedItemsChangedHandler(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException();
			}

			return (ICommand)element.GetValue(SelectedItemsChangedHandlerProperty);
		}

		public static void SetSelectedItemsChangedHandler(DependencyObject element, ICommand value)
		{
			if (element == null)
			{
				throw new ArgumentNullException();
			}

			element.SetValue(SelectedItemsChangedHandlerProperty, value);
		}

		/// <summary>
		/// Subscribes only when the value goes from null to a command, and unsubscribes only when
		/// it goes from a command to null. Swapping one command for another keeps the single
		/// subscription, and OnSelectionChanged reads the current command each time.
		/// </summary>
		private static void OnSelectedItemsChangedHandlerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is DataGrid dataGrid)) return;

			if (e.OldValue == null && e.NewValue != null)
			{
				dataGrid.SelectionChanged += OnSelectionChanged;
			}

			if (e.OldValue != null && e.NewValue == null)
			{
				dataGrid.SelectionChanged -= OnSelectionChanged;
			}
		}

		/// <summary>
		/// Passes the grid's full SelectedItems list rather than the event's added and removed
		/// items, so the command sees the whole selection.
		/// </summary>
		private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var dataGrid = sender as DataGrid;
			if (dataGrid == null) return;

			GetSelectedItemsChangedHandler(dataGrid)
				.Execute(dataGrid.SelectedItems);
		}
		#endregion SelectedItemsChangedHandler

		/// <summary>
		/// Matches text that is the cell's direct child, or text whose templated parent is a
		/// ContentPresenter directly inside the cell. Text nested more deeply returns false.
		/// </summary>
		private static bool TryGetDataGridCell(this FrameworkElement frameworkElement, out DataGridCell dataGridCell)
		{
			if (frameworkElement.Parent is DataGridCell cell)
			{
				dataGridCell = cell;
				return true;
			}

			if (frameworkElement.TemplatedParent is ContentPresenter contentPresenter &&
				contentPresenter.Parent is DataGridCell cell2)
			{
				dataGridCell = cell2;
				return true;
			}

			dataGridCell = null;
			return false;
		}
	}
}
