/*
 * Code-behind for the progress dialog window based on WindowEx; the constructor only loads its
 * XAML layout.
 */
using System.Windows;
using Core.Shared.Presentation.Dialogs;
using Core.Shared.Presentation.Extensions;
using Core.Shared.Presentation.Resources;

namespace Core.Shared.Presentation.UserMessages.Progress
{
    public partial class ProgressDialog : WindowEx
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }
    }
}
