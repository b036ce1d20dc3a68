/*
 * Code-behind for a XAML user control; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Core.Shared.Presentation.Dialogs
{
    /// <summary>
    /// Interaction logic for PleaseWaitControl.xaml
    /// </summary>
    public partial class PleaseWaitControl : UserControl
    {
        public PleaseWaitControl()
        {
            InitializeComponent();
        }
    }
}
