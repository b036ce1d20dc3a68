/*
 * Code-behind for the progress UserControl, whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Core.Shared.Presentation.UserMessages.Progress
{
    public partial class ProgressControl : UserControl
    {
        public ProgressControl()
        {
            InitializeComponent();
        }
    }
}
