namespace Core.Shared.Interfaces.Log
{
    /// <summary>
    /// A named log.
    /// </summary>
    public interface ILog
    {
        void Write(LogLevel level, string message);
    }
}
