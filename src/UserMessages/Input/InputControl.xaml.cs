/*
 * Code-behind for the input UserControl, whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Core.Shared.Presentation.UserMessages.Input
{
    public partial class InputControl : UserControl
    {
        public InputControl()
        {
            InitializeComponent();
        }
    }
}
