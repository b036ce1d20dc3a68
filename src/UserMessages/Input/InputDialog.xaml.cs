/*
 * Code-behind for the input dialog window, derived from WindowEx; its constructor only loads the
 * XAML layout.
 */
using System.Windows;
using Core.Shared.Presentation.Dialogs;
using Core.Shared.Presentation.Extensions;
using Core.Shared.Presentation.Resources;
using Core.Shared.Utilities.UserMessages.Input;

namespace Core.Shared.Presentation.UserMessages.Input
{
    public partial class InputDialog : WindowEx
    {
        public InputDialog()
        {
            InitializeComponent();
        }
    }
}
