using System.Windows.Controls;

// ReSharper disable once CheckNamespace
public static class DataGridExtensions
{
    /// <summary>
    /// Gives keyboard focus to the cell of the selected item (else the first) in the current
    /// column (else the first), so arrow keys move from there.
    /// </summary>
    public static void FocusCell(this DataGrid dataGrid)
    {
        var item = dataGrid.SelectedItem ?? (dataGrid.Items.Count > 0 ? dataGrid.Items[0] : null);

        if (item == null || dataGrid.Columns.Count == 0)
        {
            return;
        }

        var column = dataGrid.CurrentColumn ?? dataGrid.Columns[0];

        dataGrid.CurrentCell = new DataGridCellInfo(item, column);

        (column.GetCellContent(item)?.Parent as DataGridCell)?.Focus();
    }
}
