namespace Core.Shared.Interfaces.MVVM
{
    /// <summary>
    /// What a scroll bar shows while its thumb is dragged: the scroll position and the first and
    /// last items in view.
    /// </summary>
    public interface IScrollingPreviewData
    {
        double Offset { get; set; }

        double Viewport { get; set; }

        double Extent { get; set; }

        object FirstItem { get; set; }

        object LastItem { get; set; }
    }
}
