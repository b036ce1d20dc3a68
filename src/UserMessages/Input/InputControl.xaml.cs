using System.Windows.Controls;
using Core.Shared.Presentation.UserMessages.Core;

namespace Core.Shared.Presentation.UserMessages.Input
{
    public partial class InputControl : UserControl
    {
        /// <summary>
        /// Loads the markup; the control has no logic of its own.
        /// </summary>
        public InputControl()
        {
            InitializeComponent();
        }
    }
}
