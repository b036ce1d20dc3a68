namespace Core.Shared.Interfaces.Snapshot.Models
{
    /// <summary>
    /// A rectangle of the screen, in pixels.
    /// </summary>
    public sealed class Area
    {
        #region Properties

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        #endregion
    }
}
