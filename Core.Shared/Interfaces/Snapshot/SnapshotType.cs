namespace Core.Shared.Interfaces.Snapshot
{
    public enum SnapshotType
    {
        /// <summary>
        /// Renders the element itself.
        /// </summary>
        ByRendering,

        /// <summary>
        /// Copies the screen where the element is.
        /// </summary>
        LikePrintScreen
    }
}
