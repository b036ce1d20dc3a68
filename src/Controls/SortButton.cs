/*
 * Button that carries a sort key and an optional sort direction as bindable dependency properties.
 * It adds no behaviour of its own; sorting depends on whatever reads these values.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Core.Shared.Presentation.Controls
{
    public class SortButton : Button
    {
        public static readonly DependencyProperty SortKeyProperty =
            DependencyProperty.Register("SortKey", typeof(string), typeof(SortButton),
                                        new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// No default is given, so the direction starts as null, distinct from either ascending or
        /// descending.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection", typeof(ListSortDirection?), typeof(SortButton),
                                        new UIPropertyMetadata());

        public string SortKey
        {
            get => (string)GetValue(SortKeyProperty);
            set => SetValue(SortKeyProperty, value);
        }

        public ListSortDirection? SortDirection
        {
            get => (ListSortDirection?)GetValue(SortDirectionProperty);
            set => SetValue(SortDirectionProperty, value);
        }
    }
}
