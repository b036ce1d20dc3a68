/*
 * Code-behind for a dialog window derived from WindowEx; its constructor only builds the
 * XAML-defined content.
 */
using Core.Shared.Presentation.Dialogs;

namespace Core.Shared.Presentation.Browse
{
    /// <summary>
    /// Interaction logic for BrowseDialog.xaml
    /// </summary>
    public partial class BrowseDialog : WindowEx
    {
        #region Constructors

        public BrowseDialog()
        {
            InitializeComponent();
        }

        #endregion
    }
}
