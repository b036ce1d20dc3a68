/*
 * Code-behind for a WPF user control whose only logic is the constructor, which builds the
 * control's XAML-defined content through InitializeComponent.
 */
using Core.Shared.Interfaces.Configuration;
using Core.Shared.Interfaces.Process;
using Core.Shared.Translations;
using Core.Shared.Utilities.Browse;
using System.Windows;
using System.Windows.Controls;

namespace Core.Shared.Presentation.Browse
{
    /// <summary>
    /// Interaction logic for BrowseControl.xaml
    /// </summary>
    public partial class BrowseControl : UserControl
    {
        #region Constructors

        public BrowseControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
