/*
 * Levels an ILog line is written with; LogExtensions has one shorthand for each.
 */
namespace Core.Shared.Interfaces.Log
{
    public enum LogLevel
    {
        Begin,
        End,
        Info,
        Warning,
        Error
    }
}
