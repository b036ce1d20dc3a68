using System.Windows.Input;

namespace Core.Shared.Interfaces.Interactors
{
    /// <summary>
    /// A key going down or up; a handler sets Handled to stop it.
    /// </summary>
    public sealed class KeyEvent
    {
        #region Properties

        public Key Key { get; set; }

        public KeyState KeyState { get; set; }

        public ModifierKeys ModifierKeys { get; set; }

        public bool Handled { get; set; }

        #endregion
    }
}
