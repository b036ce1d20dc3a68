/*
 * Code-behind for the message box content, which loads the XAML whose named buttons
 * MessageBoxDialog reads.
 */
using System.Windows.Controls;

namespace Core.Shared.Presentation.UserMessages.MessageBox
{
    public partial class MessageBoxControl : UserControl
    {
        public MessageBoxControl()
        {
            InitializeComponent();
        }
    }
}
