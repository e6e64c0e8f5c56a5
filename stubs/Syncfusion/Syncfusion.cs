// Stands in for Syncfusion's WPF controls (Syncfusion.Windows.Shared, Syncfusion.UI.Xaml.Grid).
// This is NOT the real library, which is paid and not served by any registry here: it is a plain
// substitute built on WPF's own Window and DataGrid, with only the members WeatherInfo uses.
// Built as its own assembly (Syncfusion.StandIn.csproj): the XAML compiler maps the xmlns below
// only for referenced assemblies.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Syncfusion.UI.Xaml.Grid;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]

namespace Syncfusion.Windows.Shared
{
    /// <summary>A window; the real one draws its own chrome.</summary>
    public class ChromelessWindow : Window
    {
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    /// <summary>A column of the grid, named by the property it shows.</summary>
    public class GridColumn
    {
        public string MappingName { get; set; }
        public double Width { get; set; } = double.NaN;
    }

    public class GridTextColumn : GridColumn
    {
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
    }

    public class AutoGeneratingColumnArgs : EventArgs
    {
        public AutoGeneratingColumnArgs(GridColumn column) { Column = column; }
        public GridColumn Column { get; set; }
        public bool Cancel { get; set; }
    }

    public class QueryRowHeightEventArgs : EventArgs
    {
        public QueryRowHeightEventArgs(int rowIndex, double height) { RowIndex = rowIndex; Height = height; }
        public int RowIndex { get; }
        public double Height { get; set; }
        public bool Handled { get; set; }
    }

    public class GridRowSizingOptions
    {
    }

    /// <summary>Measures rows of the grid it belongs to.</summary>
    public class GridColumnSizer
    {
        private readonly SfDataGrid grid;
        internal GridColumnSizer(SfDataGrid grid) { this.grid = grid; }

        /// <summary>
        /// The height the row's content needs at the row's present width. Row index 0 is the
        /// header row, as in the real grid, so data row i is row index i + 1.
        /// </summary>
        public bool GetAutoRowHeight(int rowIndex, GridRowSizingOptions options, out double height)
        {
            height = 0;
            if (!(grid.ItemContainerGenerator.ContainerFromIndex(rowIndex - 1) is DataGridRow row)) return false;
            var width = row.ActualWidth > 0 ? row.ActualWidth : double.PositiveInfinity;
            var oldHeight = row.Height;
            row.Height = double.NaN;
            row.Measure(new Size(width, double.PositiveInfinity));
            height = row.DesiredSize.Height;
            row.Height = oldHeight;
            return height > 0;
        }
    }

    public delegate void AutoGeneratingColumnEventHandler(object sender, AutoGeneratingColumnArgs e);
    public delegate void QueryRowHeightEventHandler(object sender, QueryRowHeightEventArgs e);

    /// <summary>
    /// WPF's DataGrid, read-only, with the Syncfusion-named column generation and row height events.
    /// </summary>
    public class SfDataGrid : DataGrid
    {
        public SfDataGrid()
        {
            IsReadOnly = true;
            GridColumnSizer = new GridColumnSizer(this);
            base.AutoGeneratingColumn += OnBaseAutoGeneratingColumn;
            LoadingRow += OnLoadingRow;
        }

        public GridColumnSizer GridColumnSizer { get; set; }

        public new event AutoGeneratingColumnEventHandler AutoGeneratingColumn;
        public event QueryRowHeightEventHandler QueryRowHeight;

        private void OnBaseAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var column = new GridTextColumn { MappingName = e.PropertyName };
            var args = new AutoGeneratingColumnArgs(column);
            AutoGeneratingColumn?.Invoke(this, args);
            if (args.Cancel)
            {
                e.Cancel = true;
                return;
            }
            if (!double.IsNaN(args.Column.Width)) e.Column.Width = new DataGridLength(args.Column.Width);
            if (args.Column is GridTextColumn text && text.TextWrapping != TextWrapping.NoWrap &&
                e.Column is DataGridTextColumn generated)
            {
                var style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, text.TextWrapping));
                generated.ElementStyle = style;
            }
        }

        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows are recycled: a height set for an earlier item is dropped. The event is raised
            // once the row has its content, so a handler can measure it.
            var row = e.Row;
            row.Height = double.NaN;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var args = new QueryRowHeightEventArgs(row.GetIndex() + 1, row.ActualHeight);
                QueryRowHeight?.Invoke(this, args);
                if (args.Handled) row.Height = args.Height;
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }
    }
}
