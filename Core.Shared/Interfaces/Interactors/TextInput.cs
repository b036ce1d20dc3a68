namespace Core.Shared.Interfaces.Interactors
{
    /// <summary>
    /// Text typed into a window; a handler sets Handled to stop it.
    /// </summary>
    public sealed class TextInput
    {
        #region Properties

        public string Text { get; set; }

        public bool Handled { get; set; }

        #endregion
    }
}
