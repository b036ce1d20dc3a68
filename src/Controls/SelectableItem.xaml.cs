/*
 * Code-behind for a XAML-defined item that exposes a text Label and an image Icon as dependency
 * properties, so its markup can bind to them. Both are registered without metadata and default to
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Core.Shared.Presentation.Controls
{
    public partial class SelectableItem
    {
        private static DependencyProperty LabelProperty { get; } = DependencyProperty.Register("Label", typeof(string), typeof(SelectableItem));

        private static DependencyProperty IconProperty { get; } = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(SelectableItem));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public SelectableItem()
        {
            InitializeComponent();
        }
    }
}
