/*
 * Image formats that ISnapshotSaverFactory can give a snapshot saver for.
 */
namespace Core.Shared.Interfaces.FileAndDisk
{
    public enum FileFormat
    {
        JPG,
        PNG
    }
}
