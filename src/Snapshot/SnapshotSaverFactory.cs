/*
 * Maps a file format to a new saver instance on every call; JPG and PNG are supported and any
 * other format throws ArgumentOutOfRangeException.
 */
using System;
using Core.Shared.Interfaces.FileAndDisk;
using Core.Shared.Interfaces.Snapshot;

namespace Core.Shared.Presentation.Snapshot
{
    public sealed class SnapshotSaverFactory : ISnapshotSaverFactory
    {
        #region ISnapshotSaverFactory implementation
        ISnapshotSaver ISnapshotSaverFactory.Create(FileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case FileFormat.JPG:
                    return new SnapshotJPGSaver();
                case FileFormat.PNG:
                    return new SnapshotPNGSaver();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
