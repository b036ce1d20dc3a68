using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

// ReSharper disable once CheckNamespace
public static class SelectorExtensions
{
    /// <summary>
    /// Scrolls so the item sits in the middle of the view, as far as the list allows.
    /// </summary>
    public static void ScrollToCenterOfView(this Selector selector, object item)
    {
        selector.ScrollIntoView(item);
        selector.UpdateLayout();

        var scrollViewer = selector.FindDescendant<ScrollViewer>(_ => true);
        var index = selector.Items.IndexOf(item);

        if (scrollViewer == null || index < 0)
        {
            return;
        }

        if (scrollViewer.CanContentScroll)
        {
            // Item-based scrolling: offsets count items.
            scrollViewer.ScrollToVerticalOffset(index - (scrollViewer.ViewportHeight - 1) / 2);
            return;
        }

        if (selector.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container)
        {
            var top = container.TransformToAncestor(scrollViewer).Transform(new Point(0, 0)).Y;

            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + top - (scrollViewer.ViewportHeight - container.ActualHeight) / 2);
        }
    }
}
