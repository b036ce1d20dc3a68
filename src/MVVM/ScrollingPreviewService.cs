/*
 * Shows a preview tooltip next to the vertical scroll bar thumb of an ItemsControl while the thumb
 * is dragged. Setting the attached template registers the element in a static dictionary. On
 * Loaded the service finds the ScrollViewer and its vertical ScrollBar and hooks Scroll, then
 * posts a second step that finds the Track thumb and hooks its drag events, or waits for the
 * scroll bar to become visible. A drag start builds the tooltip, whose content is an instance of
 * the template's DataType; Scroll refreshes it and drag completion closes and disposes it. A null
 * DataContext unhooks everything and drops the entry.
 */
using Core.Shared.Interfaces.MVVM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Core.Shared.Presentation.MVVM
{
    public static class ScrollingPreviewService
    {
        /// <summary>
        /// Changing this value is the only entry point; its default is null, so the first real
        /// assignment triggers registration.
        /// </summary>
        public static readonly DependencyProperty ScrollingPreviewTemplateProperty =
            DependencyProperty.RegisterAttached("ScrollingPreviewTemplate", typeof(DataTemplate), typeof(ScrollingPreviewService),
                new FrameworkPropertyMetadata(null, OnScrollingPreviewTemplateChanged));

        /// <summary>
        /// Filled in stages: element, template and ItemsControl at registration, ScrollViewer and
        /// ScrollBar on Loaded, Thumb in the posted attach step, ToolTip only while a drag preview
        /// exists.
        /// </summary>
        private class ScrollingPreviewDetails
        {
            public FrameworkElement FrameworkElement { get; set; }
            public DataTemplate DataTemplate { get; set; }
            public ScrollViewer ScrollViewer { get; set; }
            public ScrollBar ScrollBar { get; set; }
            public ItemsControl ItemsControl { get; set; }
            public Thumb Thumb { get; set; }
            public ToolTip ToolTip { get; set; }
        }

        /// <summary>
        /// Keyed by the element and holding strong references until its DataContext becomes null;
        /// handlers that only receive a thumb, scroll bar or viewer find their entry by scanning
        /// the values.
        /// </summary>
        private static Dictionary<FrameworkElement, ScrollingPreviewDetails> ScrollingPreviews { get; } = new Dictionary<FrameworkElement, ScrollingPreviewDetails>();

        public static DataTemplate GetScrollingPreviewTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(ScrollingPreviewTemplateProperty);
        }

        public static void SetScrollingPreviewTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(ScrollingPreviewTemplateProperty, value);
        }

        private static void OnScrollingPreviewTemplateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Only a change from null to a non-null template is accepted; replacing or clearing
            // the template throws.
            if (e.OldValue != null || e.NewValue == null)
            {
                // throw, so this problem can be addressed early
                throw new NotSupportedException("Cannot change the template once it has been set.");
            }

            var frameworkElement = (FrameworkElement)obj; // ignoring null handling

            // Skips the Add, which would otherwise throw on a duplicate key.
            if (ScrollingPreviews.ContainsKey(frameworkElement))
            {
                return;
            }

            var dataTemplate = (DataTemplate)e.NewValue;

            // The DataType must be a real Type because drag start creates the preview object from
            // it with Activator.CreateInstance.
            if (!(dataTemplate.DataType is Type))
            {
                throw new ArgumentException("DataTemplate does not have a Type specified (use {x:Type ...}");
            }

            // The cast requires the element to be an ItemsControl; any other element throws
            // InvalidCastException here.
            ScrollingPreviews.Add(frameworkElement, new ScrollingPreviewDetails
            {
                FrameworkElement = frameworkElement,
                DataTemplate = dataTemplate,
                ItemsControl = (ItemsControl)frameworkElement,
            });

            // Loaded drives setup and a null DataContext drives teardown.
            frameworkElement.DataContextChanged += OnDataContextChanged;
            frameworkElement.Loaded += OnFrameworkElementLoaded;
        }

        private static void PostAttachToEvents(FrameworkElement frameworkElement)
        {
            // Defers the attach step to the dispatcher at Loaded priority instead of running it
            // inline, so the scroll bar's template parts can exist when the thumb is searched.
            frameworkElement.Dispatcher.Post(
                () => { AttachToEvents(frameworkElement); }, DispatcherPriority.Loaded);
        }

        /// <remarks>Must be called on and after FrameworkElement Loaded event</remarks>
        private static void AttachToEvents(FrameworkElement frameworkElement)
        {
            // verify details are still stored
            if (!ScrollingPreviews.ContainsKey(frameworkElement))
            {
                return;
            }

            var scrollingPreviewDetails = ScrollingPreviews[frameworkElement];

            // The thumb is found through the Track part of the scroll bar's template; this is null
            // while that template has not produced it.
            var thumb = FindName<Track>("PART_Track", scrollingPreviewDetails.ScrollBar)?.Thumb;
            if (thumb != null)
            {
                scrollingPreviewDetails.Thumb = thumb;
                // Drag start opens the preview, drag delta repositions it and drag completion
                // closes it.
                thumb.DragStarted += OnThumbDragStarted;
                thumb.DragDelta += OnDragDelta;
                thumb.DragCompleted += OnDragCompleted;
            }
            else
            {
                // vertical visible means vertical thumb is loaded
                if (scrollingPreviewDetails.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    // need to wait until attached event is ready
                    return;
                }

                // wait for thumb to be loaded (only if vertical scrollbar is currently not visible)
                DependencyPropertyDescriptor
                    .FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer))
                    ?.AddValueChanged(scrollingPreviewDetails.ScrollViewer, OnScrollBarVisibilityChanged);
            }
        }

        /// <summary>
        /// May run more than once: every early return below leaves the handler subscribed, so a
        /// later Loaded retries the search.
        /// </summary>
        private static void OnFrameworkElementLoaded(object sender, RoutedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender; // ignoring null handling

            // verify details are still stored
            if (!ScrollingPreviews.ContainsKey(frameworkElement))
            {
                return;
            }

            // Takes the first ScrollViewer found depth first in the element's visual tree.
            var scrollViewer = FindElementOfType<ScrollViewer>(frameworkElement);

            if (scrollViewer == null)
            {
                return;
            }

            var scrollBar = FindName<ScrollBar>("PART_VerticalScrollBar", scrollViewer);

            if (scrollBar == null)
            {
                return;
            }

            ScrollingPreviews[frameworkElement].ScrollViewer = scrollViewer;
            ScrollingPreviews[frameworkElement].ScrollBar = scrollBar;

            // Scroll keeps an open preview in step with the scroll bar's value.
            scrollBar.Scroll += OnScroll;

            frameworkElement.Loaded -= OnFrameworkElementLoaded; // load once

            PostAttachToEvents(frameworkElement);
        }

        /// <summary>
        /// Any change to another non-null DataContext is ignored; only a change to null tears the
        /// entry down.
        /// </summary>
        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                return;
            }

            var frameworkElement = (FrameworkElement)sender; // ignoring null handling

            // verify details are still stored
            if (!ScrollingPreviews.ContainsKey(frameworkElement))
            {
                return;
            }

            frameworkElement.DataContextChanged -= OnDataContextChanged; // unload once

            var scrollingPreviewDetails = ScrollingPreviews[frameworkElement];

            if (scrollingPreviewDetails.Thumb != null)
            {
                scrollingPreviewDetails.Thumb.DragStarted -= OnThumbDragStarted;
                scrollingPreviewDetails.Thumb.DragDelta -= OnDragDelta;
                scrollingPreviewDetails.Thumb.DragCompleted -= OnDragCompleted;
            }

            // A non-null ScrollBar means the Loaded step succeeded, so ScrollViewer is set as
            // well.
            if (scrollingPreviewDetails.ScrollBar != null)
            {
                scrollingPreviewDetails.ScrollBar.Scroll -= OnScroll;
                // A visibility wait that never ended still holds the scroll viewer.
                DependencyPropertyDescriptor
                    .FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer))
                    ?.RemoveValueChanged(scrollingPreviewDetails.ScrollViewer, OnScrollBarVisibilityChanged);
            }

            // Disposes preview content left by a drag that never completed before the entry is
            // removed.
            scrollingPreviewDetails.ToolTip?.Content.TryDispose();
            ScrollingPreviews.Remove(frameworkElement);
        }

        /// <summary>
        /// The property descriptor passes the ScrollViewer whose visibility changed as the sender.
        /// </summary>
        private static void OnScrollBarVisibilityChanged(object sender, EventArgs args)
        {
            var scrollViewer = (ScrollViewer)sender; // ignoring null handling

            var scrollingPreviewDetails = ScrollingPreviews.Values.FirstOrDefault(x => x.ScrollViewer == scrollViewer);
            if (scrollingPreviewDetails == null)
            {
                return;
            }

            // Transitions to hidden or collapsed are ignored; only a visible bar can have a thumb
            // to attach to.
            if (scrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Visible)
            {
                return;
            }

            // Unsubscribing before posting keeps later visibility flips from attaching the drag
            // handlers again.
            DependencyPropertyDescriptor
                .FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer))
                .RemoveValueChanged(scrollViewer, OnScrollBarVisibilityChanged); // call once

            PostAttachToEvents(scrollingPreviewDetails.FrameworkElement);
        }

        private static void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            var thumb = (Thumb)sender; // ignoring null handling

            var scrollingPreviewDetails = ScrollingPreviews.Values.FirstOrDefault(x => x.Thumb == thumb);
            if (scrollingPreviewDetails == null)
            {
                return;
            }

            ToolTip toolTip;
            IScrollingPreviewData scrollingPreview;
            // A tooltip that survived a previous drag is reused along with its preview object;
            // otherwise a new one is built.
            if (scrollingPreviewDetails.ToolTip == null)
            {
                toolTip = new ToolTip();
                // Needs a parameterless constructor; a DataType that does not implement
                // IScrollingPreviewData throws InvalidCastException on the cast.
                scrollingPreview = (IScrollingPreviewData)Activator.CreateInstance((Type)scrollingPreviewDetails.DataTemplate.DataType);
                toolTip.Content = scrollingPreview;
                scrollingPreviewDetails.ToolTip = toolTip;
            }
            else
            {
                toolTip = scrollingPreviewDetails.ToolTip;
                scrollingPreview = (IScrollingPreviewData)toolTip.Content;
            }

            // The preview is filled from the current scroll bar values and the ItemsControl before
            // it opens.
            scrollingPreview.UpdateScrollingValues(scrollingPreviewDetails.ScrollBar);
            scrollingPreview.UpdateItem(scrollingPreviewDetails.ItemsControl);

            // The tooltip sits to the left of the thumb with zero offsets and renders the preview
            // through the registered template.
            toolTip.PlacementTarget = thumb;
            toolTip.Placement = PlacementMode.Left;
            toolTip.VerticalOffset = 0;
            toolTip.HorizontalOffset = 0;
            toolTip.ContentTemplate = scrollingPreviewDetails.DataTemplate;
            toolTip.IsOpen = true;
        }

        private static void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender; // ignoring null handling

            var scrollingPreviewDetails = ScrollingPreviews.Values.FirstOrDefault(x => x.Thumb == thumb);
            if (scrollingPreviewDetails?.ToolTip == null)
            {
                return;
            }

            var scrollBar = scrollingPreviewDetails.ScrollBar;
            // At or beyond either end of the range the thumb no longer moves, so no repositioning
            // is needed.
            if (scrollBar.Value <= scrollBar.Minimum || scrollBar.Value >= scrollBar.Maximum)
            {
                return;
            }

            // Flips the offset between 0 and 0.001 on every delta; the tiny change makes the
            // tooltip recompute its position against the moving thumb without a visible shift.
            scrollingPreviewDetails.ToolTip.VerticalOffset = scrollingPreviewDetails.ToolTip.VerticalOffset.IsZero() ? 0.001 : 0;
        }

        private static void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            var thumb = (Thumb)sender; // ignoring null handling

            var scrollingPreviewDetails = ScrollingPreviews.Values.FirstOrDefault(x => x.Thumb == thumb);
            // Closing, disposing and clearing the tooltip means the next drag start builds a fresh
            // preview object.
            if (scrollingPreviewDetails?.ToolTip != null)
            {
                scrollingPreviewDetails.ToolTip.IsOpen = false;
                scrollingPreviewDetails.ToolTip.Content.TryDispose();
                scrollingPreviewDetails.ToolTip = null;
            }
        }

        private static void OnScroll(object sender, ScrollEventArgs e)
        {
            var scrollBar = (ScrollBar)sender; // ignoring null handling

            var scrollingPreviewDetails = ScrollingPreviews.Values.FirstOrDefault(x => x.ScrollBar == scrollBar);
            if (scrollingPreviewDetails == null)
            {
                return;
            }

            // The update runs later on the dispatcher at Input priority and reads the tooltip only
            // then; if the drag ended first the tooltip is null and nothing happens.
            scrollBar.Dispatcher.Post(() =>
            {
                // Outside a drag there is no tooltip, so wheel or arrow scrolling does not update
                // anything.
                var scrollingPreview = (IScrollingPreviewData)scrollingPreviewDetails.ToolTip?.Content;
                if (scrollingPreview == null)
                {
                    return;
                }

                scrollingPreview.UpdateScrollingValues(scrollBar);
                scrollingPreview.UpdateItem(scrollingPreviewDetails.ItemsControl);
            }, DispatcherPriority.Input);
        }

        private static T FindName<T>(string name, Control control) where T : FrameworkElement
        {
            // Returns null when the control has no template, the name is absent or the part is not
            // of type T.
            return control.Template?.FindName(name, control) as T;
        }
        /// <summary>
        /// Depth-first, pre-order: the element itself is checked before its children, and the first
        /// match wins.
        /// </summary>
        private static T FindElementOfType<T>(FrameworkElement element) where T : FrameworkElement
        {
            if (element is T item)
            {
                return item;
            }

            if (element == null)
            {
                return null;
            }

            var childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < childrenCount; i++)
            {
                // Children that are not FrameworkElements become null, which the null check above
                // turns into a miss.
                var foundElement = FindElementOfType<T>(VisualTreeHelper.GetChild(element, i) as FrameworkElement); // ignoring null handling
                if (foundElement != null)
                {
                    return foundElement;
                }
            }

            // just in case if it is a popup
            return (element as Popup)?.Child is FrameworkElement childElement ? FindElementOfType<T>(childElement) : null;
        }
    }
}
