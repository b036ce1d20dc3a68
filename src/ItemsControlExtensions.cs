using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
public static class ItemsControlExtensions
{
    /// <summary>
    /// Scrolls so the item is in view. A ListBox or DataGrid does it itself; for other items
    /// controls the item's container is brought into view, and a virtualizing panel, the
    /// control's own or a nested one that holds the item, first creates a container it has not
    /// made yet.
    /// </summary>
    public static void ScrollIntoView(this ItemsControl itemsControl, object item)
    {
        switch (itemsControl)
        {
            case ListBox listBox:
                listBox.ScrollIntoView(item);
                return;
            case DataGrid dataGrid:
                dataGrid.ScrollIntoView(item);
                return;
        }

        if (!(itemsControl.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container))
        {
            // The realized panel whose owner holds the item: the control's own, or that of a
            // nested items control such as a TreeViewItem.
            var itemsHost = itemsControl.FindDescendant<VirtualizingStackPanel>(x => ItemsControl.GetItemsOwner(x)?.Items.Contains(item) == true);

            if (itemsHost == null)
            {
                return;
            }

            var itemsOwner = ItemsControl.GetItemsOwner(itemsHost);

            itemsHost.BringIndexIntoViewPublic(itemsOwner.Items.IndexOf(item));

            container = itemsOwner.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
        }

        container?.BringIntoView();
    }

    /// <summary>
    /// First element below parent in the visual tree, depth first, of type T that matches.
    /// </summary>
    internal static T FindDescendant<T>(this DependencyObject parent, Func<T, bool> predicate) where T : DependencyObject
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            if (child is T match && predicate(match))
            {
                return match;
            }

            var descendant = child.FindDescendant(predicate);

            if (descendant != null)
            {
                return descendant;
            }
        }

        return null;
    }
}
