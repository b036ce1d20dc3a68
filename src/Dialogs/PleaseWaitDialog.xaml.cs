/*
 * Code-behind for a XAML WindowEx window; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Core.Shared.Presentation.Dialogs
{
    /// <summary>
    /// Interaction logic for PleaseWaitDialog.xaml
    /// </summary>
    public partial class PleaseWaitDialog : WindowEx
    {
        public PleaseWaitDialog()
        {
            InitializeComponent();
        }
    }
}
