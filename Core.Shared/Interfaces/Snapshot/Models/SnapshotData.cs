namespace Core.Shared.Interfaces.Snapshot.Models
{
    /// <summary>
    /// The pixels of a snapshot of an area, DefaultBytesPerPixel bytes (RGB) a pixel, row by row.
    /// </summary>
    public sealed class SnapshotData
    {
        #region Properties

        public static ushort DefaultBytesPerPixel => 3;

        public Area Area { get; }

        public byte[] Pixels { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor; the pixel buffer is sized for the area.
        /// </summary>
        public SnapshotData(Area area)
        {
            Area = area;
            Pixels = new byte[area.Width * area.Height * DefaultBytesPerPixel];
        }

        #endregion
    }
}
