namespace Core.Shared.Interfaces.Smart
{
    /// <summary>
    /// Kinds of item embedded in a text.
    /// </summary>
    public enum EmbeddedItemType
    {
        Link,
        ToolTip,
        Image
    }
}
