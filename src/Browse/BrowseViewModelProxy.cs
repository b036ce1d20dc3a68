/*
 * Holds a BrowseViewModel in a Data dependency property on a Freezable; a Freezable placed in
 * resources gets an inheritance context, so bindings from elements outside the visual tree can
 * reach the view model through it.
 */
using Core.Shared.Utilities.Browse;
using System.Windows;

namespace Core.Shared.Presentation.Browse
{
    public sealed class BrowseViewModelProxy : Freezable
    {
        #region Properties

        public static DependencyProperty DataProperty { get; } =
            DependencyProperty.Register("Data",
                typeof(BrowseViewModel),
                typeof(BrowseViewModelProxy));

        public BrowseViewModel Data { get => (BrowseViewModel)GetValue(DataProperty); set => SetValue(DataProperty, value); }
        #endregion

        #region Interface

        /// <summary>
        /// Freezable requires this factory for cloning and freezing; it returns an empty proxy, and
        /// the framework copies Data across.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BrowseViewModelProxy();
        }

        #endregion
    }
}
