/*
 * Exposes an element as a snapshot source, with its area taken from the element's client area
 * converted to a scaled Area.
 */
using System.Windows;
using Core.Shared.Interfaces.Snapshot;
using Core.Shared.Interfaces.Snapshot.Models;

namespace Core.Shared.Presentation.Snapshot
{
    public sealed class SnapshotAreaProvider : ISnapshotAreaProvider
    {
        #region Public properties
        public object SnapshotElement { get; set; }
        #endregion

        #region ISnapshotAreaProvider implementation
        /// <summary>
        /// Recomputed on every read; throws InvalidCastException if SnapshotElement is not a
        /// FrameworkElement.
        /// </summary>
        Area ISnapshotAreaProvider.Area => ((FrameworkElement)SnapshotElement).GetClientArea().ToArea();
        object ISnapshotAreaProvider.Element => SnapshotElement;
        #endregion
    }
}
