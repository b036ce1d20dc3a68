namespace Core.Shared.Interfaces.Windows
{
    /// <summary>
    /// A window's data context that asks for the window to fill the screen.
    /// </summary>
    public interface IFullscreen
    {
        bool Fullscreen { get; }
    }
}
