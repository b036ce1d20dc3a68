/*
 * Copies a scroll bar's position into an IScrollingPreviewData and works out which items of an
 * ItemsControl are first and last in view. UpdateScrollingValues should run before UpdateItem,
 * because the virtualizing branch of UpdateItem reads Offset and Viewport as item indices. The
 * non-virtualizing branch instead measures the realized item containers against their enclosing
 * ScrollContentPresenter. FindParent locates that presenter by walking up the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Core.Shared.Interfaces.MVVM;

// ReSharper disable once CheckNamespace
public static class ScrollingPreviewDataExtensions
{
    public static void UpdateScrollingValues(this IScrollingPreviewData scrollingPreviewData, ScrollBar scrollBar)
    {
        scrollingPreviewData.Offset = scrollBar.Value;
        scrollingPreviewData.Viewport = scrollBar.ViewportSize;
        // Extent is the span of the scroll range, not its maximum: Minimum 0 and Maximum 50 give
        // 50.
        scrollingPreviewData.Extent = scrollBar.Maximum - scrollBar.Minimum;
    }

    public static void UpdateItem(this IScrollingPreviewData scrollingPreviewData, ItemsControl itemsControl)
    {
        if (itemsControl == null)
        {
            return;
        }

        var itemsCount = itemsControl.Items.Count;
        if (itemsCount <= 0)
        {
            return;
        }

        // With virtualization the scroll values count items rather than pixels, so they index
        // Items directly. Example: Offset 10.6 and Viewport 5 truncate to 10 and 5, giving
        // FirstItem at index 10 and LastItem at index 14. An index outside the list sets that end
        // to null.
        if (VirtualizingPanel.GetIsVirtualizing(itemsControl))
        {
            var firstItemIndex = (int) scrollingPreviewData.Offset;
            var lastItemIndex = (int) scrollingPreviewData.Offset + (int) scrollingPreviewData.Viewport - 1;

            if (firstItemIndex >= 0 && firstItemIndex < itemsCount)
            {
                scrollingPreviewData.FirstItem = itemsControl.Items[firstItemIndex];
            }
            else
            {
                scrollingPreviewData.FirstItem = null;
            }

            if (lastItemIndex >= 0 && lastItemIndex < itemsCount)
            {
                scrollingPreviewData.LastItem = itemsControl.Items[lastItemIndex];
            }
            else
            {
                scrollingPreviewData.LastItem = null;
            }
        }
        else
        {
            var scrollContentPresenter = default(ScrollContentPresenter);

            var firstItemFound = false;
            var lastItemIndex = -1;
            var firstItem = default(object);
            var lastItem = default(object);

            for (var index = 0; index < itemsCount; index++)
            {
                // Containers that are not generated are skipped; if none is generated, both ends
                // end up null.
                if (!(itemsControl.ItemContainerGenerator.ContainerFromIndex(index) is UIElement container))
                {
                    continue;
                }

                if (scrollContentPresenter == null)
                {
                    // The presenter is looked up once, from the first realized container. Without
                    // one, the method returns and leaves FirstItem and LastItem unchanged.
                    scrollContentPresenter = FindParent<ScrollContentPresenter>(container);
                    if (scrollContentPresenter == null)
                    {
                        return;
                    }
                }

                var transform = container.TransformToAncestor(scrollContentPresenter);
                // The first item is tested by its top-left corner and later items by their
                // bottom-right corner. So the first item is the first whose top is not scrolled
                // above the viewport, and the last is the final one whose bottom lies above the
                // viewport's lower edge.
                var corner = firstItemFound ? new Point(container.RenderSize.Width, container.RenderSize.Height) : new Point(0, 0);
                var transformed = transform.Transform(corner);

                if (!firstItemFound && transformed.Y >= 0)
                {
                    firstItem = itemsControl.Items[index];
                    // Seeding the last index with the first means a single visible item is
                    // reported as both first and last.
                    lastItemIndex = index;
                    firstItemFound = true;
                    continue;
                }

                if (firstItemFound && transformed.Y < scrollContentPresenter.ActualHeight)
                {
                    lastItemIndex = index;
                }
            }

            if (lastItemIndex >= 0)
            {
                lastItem = itemsControl.Items[lastItemIndex];
            }

            scrollingPreviewData.FirstItem = firstItem;
            scrollingPreviewData.LastItem = lastItem;
        }
    }

    private static T FindParent<T>(Visual v) where T : Visual
    {
        // The search starts at the parent, so v itself never matches. Null comes back once the
        // root is passed without a match.
        v = VisualTreeHelper.GetParent(v) as Visual;
        while (v != null)
        {
            var result = v as T;
            if (result != null)
            {
                return result;
            }

            v = VisualTreeHelper.GetParent(v) as Visual;
        }

        return null;
    }
}
