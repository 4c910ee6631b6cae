// Stand-in for the Infragistics controls (see README.md): the grid of
// Infragistics.Win.UltraWinGrid that src/ uses, a DataGridView with the members src/ calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Maps the grid's object model onto a DataGridView: band 0's ColumnsCollection keeps one
    /// UltraGridColumn for each DataGridViewColumn, created the first time it is looked up.
    /// UltraGrid reads that column's EditorComponent to refuse typing in the column and to drop the
    /// editor down on a left click.
    /// </summary>
    public enum HeaderClickAction { SortMulti }

    public class UltraGridOverride
    {
        /// <summary>
        /// Only stored: nothing in this stub reads these two, unlike Infragistics, where SortMulti
        /// lets header clicks sort by several columns and HeaderStyle sets how headers are drawn.
        /// </summary>
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
    }

    public class UltraGridLayout
    {
        private readonly UltraGridBand[] bands;

        internal UltraGridLayout(UltraGrid grid)
        {
            Override = new UltraGridOverride();
            bands = new[] { new UltraGridBand(grid) };
        }

        public UltraGridOverride Override { get; private set; }

        /// <summary>
        /// The grid's one band, at index 0.
        /// </summary>
        public UltraGridBand[] Bands
        {
            get { return bands; }
        }
    }

    public class UltraGridBand
    {
        internal UltraGridBand(UltraGrid grid)
        {
            Columns = new ColumnsCollection(grid);
        }

        public ColumnsCollection Columns { get; private set; }
    }

    public class ColumnsCollection
    {
        private readonly Dictionary<DataGridViewColumn, UltraGridColumn> columns = new Dictionary<DataGridViewColumn, UltraGridColumn>();
        private readonly UltraGrid grid;

        internal ColumnsCollection(UltraGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The column bound to the property of that name.
        /// </summary>
        public UltraGridColumn this[string key]
        {
            get
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    if (column.DataPropertyName == key)
                        return Find(column);
                }
                throw new KeyNotFoundException(key);
            }
        }

        internal UltraGridColumn Find(DataGridViewColumn column)
        {
            UltraGridColumn found;
            if (!columns.TryGetValue(column, out found))
                columns[column] = found = new UltraGridColumn();
            return found;
        }
    }

    public class UltraGridColumn
    {
        public Component EditorComponent { get; set; }
    }

    public class UltraGridRow
    {
        private readonly DataGridViewRow row;

        internal UltraGridRow(DataGridViewRow row)
        {
            this.row = row;
        }

        public CellsCollection Cells
        {
            get { return new CellsCollection(row); }
        }
    }

    public class CellsCollection
    {
        private readonly DataGridViewRow row;

        internal CellsCollection(DataGridViewRow row)
        {
            this.row = row;
        }

        public UltraGridCell this[string key]
        {
            get { return new UltraGridCell(row.Cells[key]); }
        }
    }

    public class UltraGridCell
    {
        private readonly DataGridViewCell cell;

        internal UltraGridCell(DataGridViewCell cell)
        {
            this.cell = cell;
        }

        /// <summary>
        /// The bound value; writing it changes the bound object and the grid shows it.
        /// </summary>
        public object Value
        {
            get { return cell.Value; }
            set
            {
                cell.Value = value;
                cell.DataGridView.InvalidateCell(cell);
            }
        }
    }

    /// <summary>
    /// A DataGridView whose columns may take an editor lent by another control: such a column takes
    /// no typing, and a click on one of its cells drops that editor down under the cell.
    /// </summary>
    public class UltraGrid : DataGridView
    {
        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout(this);
        }

        public UltraGridLayout DisplayLayout { get; private set; }

        public UltraGridRow ActiveRow
        {
            get { return CurrentRow == null ? null : new UltraGridRow(CurrentRow); }
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = EditorAt(e.ColumnIndex) != null;
            base.OnCellBeginEdit(e);
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            IProvidesEmbeddableEditor editor = EditorAt(e.ColumnIndex);
            if (editor == null || e.RowIndex < 0 || e.Button != MouseButtons.Left)
                return;
            CurrentCell = this[e.ColumnIndex, e.RowIndex];
            editor.Editor.DropDown(this, GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false));
        }

        private IProvidesEmbeddableEditor EditorAt(int columnIndex)
        {
            if (columnIndex < 0)
                return null;
            return DisplayLayout.Bands[0].Columns.Find(Columns[columnIndex]).EditorComponent as IProvidesEmbeddableEditor;
        }
    }
}
