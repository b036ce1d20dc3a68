/*
 * Attached properties that keep a TreeView's selection in step with a bound object and, on
 * request, scroll to, expand and select the matching container. SelectedItem hooks the tree view
 * once and mirrors its selection back into the property. Setting ShowSelection posts a walk that
 * climbs the bound IHierarchical to its root. The tree is then descended level by level on another
 * thread, which expands each parent and waits for its containers, with every UI access marshalled
 * through Invoke. ShowFirstItem brings the first top-level container into view. Both flags reset
 * themselves to false so they can be raised again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Core.Shared.Interfaces.Models;
using Core.Shared.Utilities.Process;

namespace Core.Shared.Presentation.Behavior {
	public static class TreeViewBehavior {
		/// <summary>
		/// Shared across all tree views. While one walk runs, any other request, even for another
		/// tree view, returns at once and leaves its ShowSelection flag set.
		/// </summary>
		private static bool IsSelecting { get; set; }

		/// <summary>
		/// Tree views whose events are hooked, so that each one is subscribed only once. The table
		/// holds them weakly, so a closed tree view is not kept alive.
		/// </summary>
		private static ConditionalWeakTable<TreeView, object> Subscriptions { get; } = new ConditionalWeakTable<TreeView, object>();

		#region Selected Item
		#region Property

		/// <summary>
		/// The default is a fresh object rather than null, so an unset property is not an
		/// IHierarchical, and ShowSelection treats it as nothing to select.
		/// </summary>
		public static DependencyProperty SelectedItemProperty { get; } = DependencyProperty.RegisterAttached(
			"SelectedItem",
			typeof(object),
			typeof(TreeViewBehavior),
			new UIPropertyMetadata(new object(),
				SelectedItemChanged));

		public static object GetSelectedItem(FrameworkElement obj) {
			return obj.GetValue(SelectedItemProperty);
		}

		public static void SetSelectedItem(FrameworkElement obj,
			object value) {
			obj.SetValue(SelectedItemProperty,
				value);
		}
		#endregion Property

		#region Event Handling
		private static void SelectedItemChanged(DependencyObject obj,
			DependencyPropertyChangedEventArgs e) {
			var treeView = obj as TreeView;
			if (treeView == null) {
				return;
			}
			// The weak table guards against a second subscription when the property changes again.
			if (Subscriptions.TryGetValue(treeView, out _)) {
				return;
			}
			Subscriptions.Add(treeView, null);
			treeView.DataContextChanged += OnDataContextChanged;
			treeView.SelectedItemChanged += OnSelectedItemChanged;
		}

		/// <summary>
		/// A DataContext change unhooks both handlers, so selection is not mirrored until
		/// SelectedItem changes and the callback hooks the tree view afresh.
		/// </summary>
		private static void OnDataContextChanged(object sender,
			DependencyPropertyChangedEventArgs e) {
			var treeView = sender as TreeView;
			if (treeView == null) {
				return;
			}
			if (Subscriptions.TryGetValue(treeView, out _) == false) {
				return;
			}
			treeView.DataContextChanged -= OnDataContextChanged;
			treeView.SelectedItemChanged -= OnSelectedItemChanged;
			Subscriptions.Remove(treeView);
		}

		private static void OnSelectedItemChanged(object sender,
			RoutedPropertyChangedEventArgs<object> e) {
			// The property callback this raises finds the tree view already hooked and returns.
			SetSelectedItem(
				(TreeView)sender,
				e.NewValue);
		}
		#endregion EventHandling
		#endregion Selected Item

		#region Show Selection
		#region Property

		public static DependencyProperty ShowSelectionProperty { get; } = DependencyProperty.RegisterAttached(
			"ShowSelection",
			typeof(bool),
			typeof(TreeViewBehavior),
			new UIPropertyMetadata(false,
				OnShowSelectionChanged));

		public static bool GetShowSelection(FrameworkElement treeView) {
			return (bool)treeView.GetValue(ShowSelectionProperty);
		}

		public static void SetShowSelection(FrameworkElement treeView,
			bool value) {
			treeView.SetValue(ShowSelectionProperty,
				value);
		}

		/// <summary>
		/// Shares OnShowSelectionChanged: a boxed true passes the bool test there and starts a
		/// walk, while false or null does not.
		/// </summary>
		public static DependencyProperty ExpandSelectedProperty { get; } = DependencyProperty.RegisterAttached(
			"ExpandSelected",
			typeof(bool?),
			typeof(TreeViewBehavior),
			new UIPropertyMetadata(null,
				OnShowSelectionChanged));

		public static bool? GetExpandSelected(FrameworkElement treeView) {
			return (bool?)treeView.GetValue(ExpandSelectedProperty);
		}

		public static void SetExpandSelected(FrameworkElement treeView,
			bool? value) {
			treeView.SetValue(ExpandSelectedProperty,
				value);
		}
		#endregion Property

		#region Event Handling
		private static void OnShowSelectionChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs e) {
			var treeView = sender as TreeView;
			if (treeView == null) {
				return;
			}
			if ((e.NewValue is bool) == false) {
				return;
			}
			if ((bool)e.NewValue == false) {
				return;
			}

			Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
			// Posted so the walk starts after the current work on this dispatcher, which is passed
			// along as the tree view's UI dispatcher.
			dispatcher.Post(() =>
				ShowSelection(
					dispatcher,
					treeView),
				DispatcherPriority.Normal);
		}
		#endregion EventHandling
		#endregion Show Selection

		#region Show First Item
		#region Property
		public static DependencyProperty ShowFirstItemProperty { get; } = DependencyProperty.RegisterAttached(
			"ShowFirstItem",
			typeof(bool),
			typeof(TreeViewBehavior),
			new UIPropertyMetadata(false,
				OnShowFirstItemChanged));

		public static bool GetShowFirstItem(FrameworkElement treeView) {
			return (bool)treeView.GetValue(ShowFirstItemProperty);
		}

		public static void SetShowFirstItem(FrameworkElement treeView,
			bool value) {
			treeView.SetValue(ShowFirstItemProperty,
				value);
		}
		#endregion Property

		#region Event Handling
		private static void OnShowFirstItemChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs e) {
			var treeView = sender as TreeView;
			if (treeView == null) {
				return;
			}
			if ((e.NewValue is bool) == false) {
				return;
			}
			if ((bool)e.NewValue == false) {
				return;
			}

			// The first container may not be generated yet, in which case nothing scrolls. The
			// flag is cleared either way, so that setting it to true fires the callback again.
			Dispatcher.CurrentDispatcher.Post(() => {
					object firstItem = treeView.ItemContainerGenerator.Items.FirstOrDefault();
					if (firstItem != null) {
						((TreeViewItem)treeView.ItemContainerGenerator.ContainerFromItem(firstItem))?.BringIntoView();
					}
					SetShowFirstItem(
						treeView,
						false);
				},
				DispatcherPriority.Background);
		}
		#endregion EventHandling
		#endregion Show First Item

		#region Show Selection Implementation
		private static void ShowSelection(Dispatcher dispatcher,
			TreeView treeView) {
			if (IsSelecting) {
				return;
			}
			IsSelecting = true;

			var hierarchicalToSelect = GetSelectedItem(treeView) as IHierarchical;
			// A missing, non-IHierarchical or empty selection collapses the top level instead of
			// selecting anything.
			if (hierarchicalToSelect == null || hierarchicalToSelect.IsEmpty) {
				DeselectPreviouslySelectedItemContainer(treeView);
				ResetShowSelection(
					(dispatcher,
						treeView));
				return;
			}

			(Dispatcher, TreeView, IHierarchical) selectAssociatedItemContainerArgs = (dispatcher, treeView, hierarchicalToSelect);
			// The walk blocks in WaitForItemsGenerated while the UI thread raises the generator's
			// events, so it must not occupy that thread. Its returned pair is the argument for
			// ResetShowSelection, which clears IsSelecting.
			treeView.Dispatcher.RunAsync(selectAssociatedItemContainerArgs,
				SelectAssociatedItemContainer,
				ResetShowSelection,
				DispatcherPriority.Normal);
		}

		private static (Dispatcher, TreeView) SelectAssociatedItemContainer((Dispatcher, TreeView, IHierarchical) args) {
			ThreadUtils.ThrowWhenIAmOnYourThread(args.Item1.Thread);

			// For Root > A > B with B selected, the list is [A, B]. A is found and expanded, its
			// children are awaited, and then B is found in A's generator and selected.
			IList<IHierarchical> hierarchicalsToSelect = ExpandWithRelatedItems(args.Item3);

			ItemContainerGenerator itemContainerGenerator = GetItemContainerGenerator(
				args.Item1,
				args.Item2);
			TreeViewItem currentTreeViewItemContainerToSelect = null;
			foreach (var item in hierarchicalsToSelect) {
				TreeViewItem treeViewItemContainerToSelect = GetTreeViewItemContainerToSelect(args.Item1,
					args.Item2,
					itemContainerGenerator,
					item);
				currentTreeViewItemContainerToSelect = treeViewItemContainerToSelect;
				// A level whose container is not found leaves the result null, so nothing is
				// selected, not even the parents already expanded.
				if (treeViewItemContainerToSelect == null) {
					break;
				}
				// The target itself is not expanded here; ExpandSelected decides that when it is
				// selected.
				if (item == hierarchicalsToSelect.Last()) {
					break;
				}
				itemContainerGenerator = GetItemContainerGenerator(args.Item1, treeViewItemContainerToSelect);
				// Only a collapsed container is waited on. For an expanded one, a child that is
				// still missing is handled by the lookup's own scroll and wait.
				if (IsTreeViewItemContainerExpanded(args.Item1, treeViewItemContainerToSelect) == false) {
					WaitForItemsGenerated(itemContainerGenerator,
						() => ExpandTreeViewItemContainer(args.Item1, treeViewItemContainerToSelect));
				}
			}

			if ((itemContainerGenerator != null) && (currentTreeViewItemContainerToSelect != null)) {
				SelectTreeViewItemContainer(args.Item1,
					args.Item2,
					currentTreeViewItemContainerToSelect);
			}

			return (args.Item1, args.Item2);
		}

		private static void ResetShowSelection((Dispatcher, TreeView) args) {
			ThreadUtils.ThrowWhenIAmNotOnYourThread(args.Item1.Thread);
			// WPF calls the callback only when the value changes, so clearing the flag lets a
			// later true start a new walk.
			SetShowSelection(
				args.Item2,
				false);
			IsSelecting = false;
		}

		/// <summary>
		/// Builds the path from the item up to, but not including, the root, with the top level
		/// first. A root item yields an empty list, which selects nothing.
		/// </summary>
		private static IList<IHierarchical> ExpandWithRelatedItems(IHierarchical hierarchical) {
			List<IHierarchical> hierarchicalsToSelect = new List<IHierarchical>();
			while (hierarchical.IsEmpty == false) {
				if (hierarchical == hierarchical.RootItem) {
					break;
				}
				hierarchicalsToSelect.Insert(
					0,
					hierarchical);
				hierarchical = hierarchical.ParentItem;
			}

			return hierarchicalsToSelect;
		}

		private static void DeselectPreviouslySelectedItemContainer(ItemsControl treeView) {
			// Tag holds the container last selected by SelectTreeViewItemContainer.
			var previouslySelectedTreeViewItem = treeView.Tag as TreeViewItem;
			if (previouslySelectedTreeViewItem != null) {
				previouslySelectedTreeViewItem.IsSelected = false;
			}

			if (treeView.ItemContainerGenerator.Items.Any()) {
				TreeViewItem firstTreeViewItem = null;
				for (int index = 0;
					 index < treeView.ItemContainerGenerator.Items.Count;
					 index++) {
					// A top-level container that is not generated comes back null and is skipped.
					TreeViewItem treeViewItem = treeView.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
					if (treeViewItem == null) {
						continue;
					}
					if (firstTreeViewItem == null) {
						firstTreeViewItem = treeViewItem;
					}
					treeViewItem.IsExpanded = false;
				}

				firstTreeViewItem?.BringIntoView();
			}

			treeView.Tag = null;
		}

		private static void SelectTreeViewItemContainer(Dispatcher uiDispatcher,
			FrameworkElement treeView,
			TreeViewItem treeViewItemContainerToSelect) {
			uiDispatcher.Invoke(() => {
				treeView.Tag = treeViewItemContainerToSelect;
				treeViewItemContainerToSelect.IsSelected = true;

				// ExpandSelected applies once; clearing it to null raises OnShowSelectionChanged,
				// which ignores a non-bool value.
				bool? shouldExpandItem = GetExpandSelected(treeView);
				if (shouldExpandItem.HasValue) {
					treeViewItemContainerToSelect.IsExpanded = shouldExpandItem.Value;
				}
				SetExpandSelected(treeView,
					null);

				// Queued at Background priority so it runs after layout has caught up with the
				// selection and expansion.
				uiDispatcher.Post(treeViewItemContainerToSelect.BringIntoView, DispatcherPriority.Background);
			});
		}
		private static bool IsTreeViewItemContainerExpanded(Dispatcher uiDispatcher, TreeViewItem treeViewItemContainerToSelect) {
			return uiDispatcher.Invoke(() => treeViewItemContainerToSelect.IsExpanded);
		}
		private static void ExpandTreeViewItemContainer(Dispatcher uiDispatcher, TreeViewItem treeViewItemContainerToSelect) {
			uiDispatcher.Invoke(() => treeViewItemContainerToSelect.IsExpanded = true);
		}
		private static ItemContainerGenerator GetItemContainerGenerator(Dispatcher uiDispatcher, TreeViewItem treeViewItemContainerToSelect) {
			return uiDispatcher.Invoke(() => treeViewItemContainerToSelect.ItemContainerGenerator);
		}
		private static TreeViewItem GetTreeViewItemContainerToSelect(Dispatcher uiDispatcher,
			TreeView treeView,
			ItemContainerGenerator itemContainerGenerator,
			IHierarchical item) {
			TreeViewItem treeViewItemContainerToSelect = uiDispatcher.Invoke(() => (TreeViewItem)itemContainerGenerator.ContainerFromItem(item));
			if (treeViewItemContainerToSelect != null) {
				return treeViewItemContainerToSelect;
			}

			// ContainerFromItem returns null for an item not yet generated. ScrollIntoView is then
			// called and the lookup repeated after the wait, which may still return null.
			WaitForItemsGenerated(itemContainerGenerator,
				() => {
					uiDispatcher.Invoke(() => treeView.ScrollIntoView(item));
				}
			);
			return uiDispatcher.Invoke(() => (TreeViewItem)itemContainerGenerator.ContainerFromItem(item));
		}

		private static ItemContainerGenerator GetItemContainerGenerator(Dispatcher uiDispatcher, ItemsControl treeView) {
			return uiDispatcher.Invoke(() => treeView.ItemContainerGenerator);
		}
		private static void WaitForItemsGenerated(ItemContainerGenerator itemContainerGenerator,
			Action itemGenerationTrigger) {
			ManualResetEventSlim itemsGenerated = new ManualResetEventSlim(false);
			void EventHandler(object sender,
				EventArgs eventArgs) {
				switch (((ItemContainerGenerator)sender).Status) {
					case GeneratorStatus.ContainersGenerated:
					case GeneratorStatus.Error:
						itemsGenerated.Set();
						break;
				}
			}
			// Subscribing before the trigger runs means a status change raised by the trigger is
			// not missed.
			itemContainerGenerator.StatusChanged += EventHandler;
			itemGenerationTrigger();
			// Both ContainersGenerated and Error release the wait; otherwise it ends after five
			// seconds and the caller goes on either way. If the trigger causes no status change,
			// the full five seconds pass.
			itemsGenerated.Wait(
				TimeSpan.FromSeconds(5));
			itemContainerGenerator.StatusChanged -= EventHandler;
		}
		#endregion Show Selection Implementation
	}
}
