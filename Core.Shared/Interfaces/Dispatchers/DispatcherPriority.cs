namespace Core.Shared.Interfaces.Dispatchers
{
    /// <summary>
    /// Priority of dispatcher work; a higher value runs first.
    /// </summary>
    public enum DispatcherPriority
    {
        Idle,
        Background,
        Normal,
        Render
    }
}
