using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

// ReSharper disable once CheckNamespace
public static class DataGridExtensions
{
    /// <summary>
    /// Gives keyboard focus to the cell in the current column (else the first) of the selected
    /// row when it is in view, else of the first row in view, so arrow keys move from there; with
    /// no row in view nothing gets focus. Focusing a cell brings it into view, so a row out of
    /// view would move the view that the caller has just shown.
    /// </summary>
    public static void FocusCell(this DataGrid dataGrid)
    {
        if (dataGrid.Columns.Count == 0)
        {
            return;
        }

        // The caller may just have scrolled; rows are placed once the layout is done.
        dataGrid.UpdateLayout();

        var viewport = dataGrid.FindDescendant<ScrollContentPresenter>(x => true);
        var rowsInView = dataGrid.FindDescendant<DataGridRowsPresenter>(x => true)?.Children.OfType<DataGridRow>()
            .Where(x => IsInView(viewport, x)).ToList();
        var row = rowsInView?.FirstOrDefault(x => Equals(x.Item, dataGrid.SelectedItem)) ?? rowsInView?.FirstOrDefault();

        if (row == null)
        {
            return;
        }

        var column = dataGrid.CurrentColumn ?? dataGrid.Columns[0];

        dataGrid.CurrentCell = new DataGridCellInfo(row.Item, column);

        (column.GetCellContent(row)?.Parent as DataGridCell)?.Focus();
    }

    /// <summary>
    /// True when the whole row lies within the viewport's height.
    /// </summary>
    private static bool IsInView(FrameworkElement viewport, DataGridRow row)
    {
        if (viewport == null || !row.IsVisible)
        {
            return false;
        }

        var bounds = row.TransformToAncestor(viewport).TransformBounds(new Rect(row.RenderSize));

        return bounds.Top >= 0 && bounds.Bottom <= viewport.ActualHeight;
    }
}
