namespace Core.Shared.Interfaces.Models
{
    /// <summary>
    /// An item of a tree.
    /// </summary>
    public interface IHierarchical
    {
        bool IsEmpty { get; }

        IHierarchical RootItem { get; }

        IHierarchical ParentItem { get; }
    }
}
