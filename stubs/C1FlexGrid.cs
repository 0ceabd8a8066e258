// Stand-in for the commercial C1FlexGrid grid, which no registry serves: a Windows Forms DataGridView
// with only the members this program calls. Row 0 is the fixed header row; data row r is the
// DataGridView's row r - 1.
namespace C1.Win.C1FlexGrid
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public enum AllowMergingEnum { Spill }

    public enum AllowSortingEnum { None }

    public enum KeyActionEnum { None }

    public delegate void RowColEventHandler(object sender, RowColEventArgs e);

    public class RowColEventArgs : EventArgs
    {
        public RowColEventArgs(int row, int col)
        {
            this.Row = row;
            this.Col = col;
        }

        public int Row { get; }

        public int Col { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>Kept as given: the style string is held, not applied.</summary>
    public class CellStyleCollection
    {
        public CellStyleCollection(string styles)
        {
            this.Styles = styles;
        }

        public string Styles { get; }
    }

    public class RowCollection
    {
        private readonly DataGridView grid;

        internal RowCollection(DataGridView grid)
        {
            this.grid = grid;
        }

        public int Fixed
        {
            get { return 1; }
        }

        /// <summary>Counts the fixed row. Without columns the grid holds no data rows.</summary>
        public int Count
        {
            get
            {
                return this.grid.Rows.Count + this.Fixed;
            }
            set
            {
                if (this.grid.ColumnCount == 0)
                {
                    return;
                }
                while (this.Count < value)
                {
                    this.grid.Rows.Add();
                }
                while (this.Count > Math.Max(value, this.Fixed))
                {
                    this.grid.Rows.RemoveAt(this.grid.Rows.Count - 1);
                }
            }
        }
    }

    public class C1FlexGrid : DataGridView
    {
        public C1FlexGrid()
        {
            this.Rows = new RowCollection(this);
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
        }

        /// <summary>Before a cell goes into edit; Cancel stops it.</summary>
        public event RowColEventHandler BeforeEdit;

        public new RowCollection Rows { get; }

        public AllowMergingEnum AllowMerging { get; set; }

        public AllowSortingEnum AllowSorting { get; set; }

        public string ColumnInfo { get; set; }

        public KeyActionEnum KeyActionEnter { get; set; }

        public Image CellButtonImage { get; set; }

        public CellStyleCollection Styles { get; set; }

        public bool AllowEditing
        {
            get { return !this.ReadOnly; }
            set { this.ReadOnly = !value; }
        }

        /// <summary>
        /// The cursor row; 0, the fixed row, when no data row has the cursor. A row past the last
        /// one is not taken.
        /// </summary>
        public int Row
        {
            get
            {
                return (this.CurrentCell == null) ? 0 : (this.CurrentCell.RowIndex + this.Rows.Fixed);
            }
            set
            {
                if ((value == this.Row) || (value >= this.Rows.Count))
                {
                    return;
                }
                if (value < this.Rows.Fixed)
                {
                    this.CurrentCell = null;
                    return;
                }
                DataGridViewColumn column = (this.CurrentCell != null) ? this.Columns[this.CurrentCell.ColumnIndex] : this.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                this.CurrentCell = base.Rows[value - this.Rows.Fixed].Cells[column.Index];
            }
        }

        /// <summary>A cell by row and column name; an empty cell reads null.</summary>
        public object this[int row, string column]
        {
            get
            {
                object value = base.Rows[row - this.Rows.Fixed].Cells[column].Value;
                return ((value is DBNull) || "".Equals(value)) ? null : value;
            }
            set
            {
                base.Rows[row - this.Rows.Fixed].Cells[column].Value = value;
            }
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            RowColEventArgs args = new RowColEventArgs(e.RowIndex + this.Rows.Fixed, e.ColumnIndex);
            this.BeforeEdit?.Invoke(this, args);
            e.Cancel = args.Cancel;
            base.OnCellBeginEdit(e);
        }
    }
}
