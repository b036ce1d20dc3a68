/*
 * Maps a requested snapshot type to a new creator instance, one of two concrete kinds, and rejects
 * any other enum value.
 */
using System;
using Core.Shared.Interfaces.Snapshot;

namespace Core.Shared.Presentation.Snapshot
{
    /// <summary>
    /// SnapshotCreatorFactory.
    /// </summary>
    public sealed class SnapshotCreatorFactory : ISnapshotCreatorFactory
    {
        /// <summary>
        /// Create snapshotCreator with snapshotType.
        /// </summary>
        /// <param name="snapshotType">SnapshotType</param>
        /// <returns></returns>
        ISnapshotCreator ISnapshotCreatorFactory.Create(SnapshotType snapshotType)
        {
            switch (snapshotType)
            {
                case SnapshotType.ByRendering:
                    return new SnapshotByRendering();
                case SnapshotType.LikePrintScreen:
                    return new SnapshotLikePrintScreen();
                default:
                    // Any value outside the two handled cases, including an undefined integer cast
                    // to the enum, fails here with ArgumentOutOfRangeException carrying the
                    // rejected value.
                    throw new ArgumentOutOfRangeException(nameof(snapshotType), snapshotType, null);
            }
        }
    }
}
