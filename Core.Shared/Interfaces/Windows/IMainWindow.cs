namespace Core.Shared.Interfaces.Windows
{
    /// <summary>
    /// The main window of an application, which shows progress while it starts and stops.
    /// </summary>
    public interface IMainWindow
    {
        void StartProgressIndication();

        void StopProgressIndication();
    }
}
