// Stand-in for DevExpress's WinForms controls: the data grid (GridControl, GridView, GridColumn) over a DataGridView, on System.Windows.Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    // Shows its MainView's rows from DataSource (an IList; an IBindingList is followed as it changes).
    public class GridControl : Panel
    {
        object dataSource;
        GridView mainView;
        bool pending;
        internal readonly DataGridView Grid = new DataGridView { Dock = DockStyle.Fill };
        internal readonly Panel FilterRow = new Panel { Dock = DockStyle.Top, Height = 22, Visible = false };

        public GridControl()
        {
            Controls.Add(Grid);
            Controls.Add(FilterRow);
        }

        public List<GridView> ViewCollection { get; } = new List<GridView>();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        public GridView MainView
        {
            get => mainView;
            set { mainView = value; value?.Attach(this); }
        }

        public object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is IBindingList old) old.ListChanged -= OnListChanged;
                dataSource = value;
                if (value is IBindingList list) list.ListChanged += OnListChanged;
                mainView?.Reset();
            }
        }

        // Changes to the list are shown once the current work is done (a list filled row by row is
        // shown once).
        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (pending || !IsHandleCreated) return;
            pending = true;
            BeginInvoke((Action)(() => { pending = false; RefreshDataSource(); }));
        }

        public void RefreshDataSource() => mainView?.Rebuild(true);
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); RefreshDataSource(); }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ShowCaption { get; set; } = true;
    }

    public class GridColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public bool Visible { get => VisibleIndex >= 0; set { if (value != Visible) VisibleIndex = value ? 1000 : -1; } }
        public int Width { get; set; } = 75;
        public int GroupIndex { get; set; } = -1;
        public RepositoryItem ColumnEdit { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn AddField(string fieldName)
        {
            var c = new GridColumn { FieldName = fieldName };
            Add(c);
            return c;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, object row, bool isGetData) { Column = column; Row = row; IsGetData = isGetData; }
        public GridColumn Column { get; }
        public object Row { get; }
        public bool IsGetData { get; }
        public object Value { get; set; }
    }

    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class RowCellStyleEventArgs : RowStyleEventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) : base(rowHandle, appearance) { Column = column; }
        public GridColumn Column { get; }
    }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class GridOptionsBehavior { public bool Editable { get; set; } = true; }

    public class GridOptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowGroupPanel { get; set; }   // no group panel is drawn
        public bool RowAutoHeight { get; set; }
    }

    public class GridViewAppearances { public AppearanceObject HeaderPanel { get; } = new AppearanceObject(); }

    // Row handles: a data row's handle is its index among the rows that pass the filter, in view
    // order; group row g has handle -1 - g. Check-box cells are written to the row object at the click.
    public class GridView
    {
        GridControl grid;
        DataGridView dgv;
        readonly List<object> rows = new List<object>();
        readonly List<string> groups = new List<string>();
        readonly HashSet<string> toggled = new HashSet<string>();
        readonly Dictionary<GridColumn, object> filters = new Dictionary<GridColumn, object>();
        bool expandAll, clearing;
        Font bold;
        string layout;

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();

        public event CellValueChangedEventHandler CellValueChanged;
        public event CancelEventHandler ShowingEditor;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowStyleEventHandler RowStyle;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;

        internal void Attach(GridControl g)
        {
            grid = g;
            dgv = g.Grid;
            dgv.AllowUserToAddRows = dgv.AllowUserToDeleteRows = dgv.AllowUserToResizeRows = false;
            dgv.RowHeadersVisible = false;
            // Cells can't be typed into in this stub: only check-box columns change, by a left
            // click or Space (see Click). DevExpress's GridView, with Editable set, opens an
            // in-place editor in any editable column.
            dgv.ReadOnly = true;
            dgv.MultiSelect = false;
            dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgv.BackgroundColor = Color.White;
            dgv.EnableHeadersVisualStyles = false;
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv.DefaultCellStyle.SelectionBackColor = Color.FromArgb(204, 228, 247);
            dgv.DefaultCellStyle.SelectionForeColor = Color.Black;
            dgv.CellMouseClick += (s, e) => { if (e.Button == MouseButtons.Left) Click(e.RowIndex, e.ColumnIndex); };
            dgv.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Space || dgv.CurrentCell == null) return;
                Click(dgv.CurrentCell.RowIndex, dgv.CurrentCell.ColumnIndex);
                e.Handled = true;
            };
            dgv.CellPainting += PaintCell;
            dgv.ColumnWidthChanged += (s, e) => { PlaceFilters(); FitRowHeights(); };
            dgv.Scroll += (s, e) => PlaceFilters();
            dgv.Layout += (s, e) => PlaceFilters();
            dgv.SizeChanged += (s, e) => FitColumns();
            foreach (var bar in dgv.Controls.OfType<VScrollBar>()) bar.VisibleChanged += (s, e) => FitColumns();
        }

        public GridColumn FocusedColumn
            => dgv?.CurrentCell == null ? null : (GridColumn)dgv.Columns[dgv.CurrentCell.ColumnIndex].Tag;

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : null;
        public object GetFocusedRow() => dgv?.CurrentCell == null ? null : GetRow(Handle(dgv.CurrentCell.RowIndex));

        public void ExpandAllGroups() { expandAll = true; toggled.Clear(); Rebuild(true); }
        public void CollapseAllGroups() { expandAll = false; toggled.Clear(); Rebuild(true); }
        public void RefreshData() => Rebuild(true);

        public void RefreshRow(int rowHandle)
        {
            if (dgv == null || rowHandle < 0) return;
            foreach (DataGridViewRow r in dgv.Rows)
                if ((int)r.Tag == rowHandle) { Fill(r, rowHandle); dgv.InvalidateRow(r.Index); }
        }

        public void ClearColumnsFilter()
        {
            if (grid == null) return;
            clearing = true;
            foreach (Control f in grid.FilterRow.Controls)
                if (f is CheckBox cb) cb.CheckState = CheckState.Indeterminate; else f.Text = "";
            clearing = false;
            filters.Clear();
            Rebuild(true);
        }

        /// <summary>
        /// Only columns with FixedWidth are sized to their content here, and the rest are then
        /// spread over the width that is left. DevExpress's BestFitColumns sizes every visible
        /// column to its content.
        /// </summary>
        public void BestFitColumns()
        {
            if (dgv == null) return;
            foreach (DataGridViewColumn c in dgv.Columns)
                if (((GridColumn)c.Tag).OptionsColumn.FixedWidth)
                    dgv.AutoResizeColumn(c.Index, DataGridViewAutoSizeColumnMode.AllCells);
            FitColumns();
        }

        // A check-box click is written to the row object at once, so no edit is ever pending.
        public void PostEditor() { }
        /// <summary>
        /// Does nothing in this stub. In DevExpress, CloseEditor closes the active in-place editor,
        /// but here no editor is ever open.
        /// </summary>
        public void CloseEditor() { }
        /// <summary>
        /// Does nothing in this stub. In DevExpress, UpdateCurrentRow saves the focused row's
        /// changes to the data source, while here each check-box click is written at once.
        /// </summary>
        public void UpdateCurrentRow() { }

        int Handle(int rowIndex) => (int)dgv.Rows[rowIndex].Tag;
        /// <summary>
        /// Only the column with the lowest GroupIndex groups rows in this stub. DevExpress nests
        /// one grouping level for each column whose GroupIndex is zero or more.
        /// </summary>
        GridColumn GroupColumn => Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).FirstOrDefault();
        bool Expanded(string group) => expandAll != toggled.Contains(group);

        internal void Reset()
        {
            expandAll = false;
            toggled.Clear();
            Rebuild(false);
        }

        // Filters, orders by group and fills the DataGridView: one row per group header and per
        // data row of an expanded group.
        internal void Rebuild(bool keepPosition)
        {
            if (dgv == null) return;
            BuildColumns();
            rows.Clear();
            groups.Clear();
            // A DataSource that is not an IList gives no rows here, such as a DataTable, which is
            // only an IListSource. DevExpress's GridControl binds such a source through its list.
            if (grid.DataSource is IList list)
                rows.AddRange(list.Cast<object>().Where(Passes));
            var handles = new List<int>();
            var gc = GroupColumn;
            if (gc == null) handles.AddRange(Enumerable.Range(0, rows.Count));
            else
            {
                // Groups are ordered by the text of their value, so numbers order as text ("10"
                // before "9"). DevExpress orders groups by the values themselves.
                var sorted = rows.Select(o => new { Row = o, Key = Convert.ToString(Value(o, gc)) ?? "" })
                    .OrderBy(x => x.Key, StringComparer.CurrentCulture).ToList();
                rows.Clear();
                rows.AddRange(sorted.Select(x => x.Row));
                for (int h = 0; h < rows.Count; h++)
                {
                    string k = sorted[h].Key;
                    if (groups.Count == 0 || groups[groups.Count - 1] != k) { groups.Add(k); handles.Add(-groups.Count); }
                    if (Expanded(k)) handles.Add(h);
                }
            }
            int top = keepPosition ? dgv.FirstDisplayedScrollingRowIndex : -1;
            var cur = keepPosition ? dgv.CurrentCellAddress : new Point(-1, -1);
            dgv.Rows.Clear();
            var newRows = new DataGridViewRow[handles.Count];
            for (int i = 0; i < newRows.Length; i++)
            {
                var r = newRows[i] = new DataGridViewRow { Tag = handles[i] };
                r.CreateCells(dgv);
                if (handles[i] >= 0) Fill(r, handles[i]);
            }
            dgv.Rows.AddRange(newRows);
            FitRowHeights();
            if (cur.Y >= 0 && cur.Y < dgv.RowCount && cur.X >= 0 && cur.X < dgv.ColumnCount) dgv.CurrentCell = dgv[cur.X, cur.Y];
            if (top >= 0 && top < dgv.RowCount) dgv.FirstDisplayedScrollingRowIndex = top;
        }

        void Fill(DataGridViewRow r, int handle)
        {
            var rowApp = new AppearanceObject();
            RowStyle?.Invoke(this, new RowStyleEventArgs(handle, rowApp));
            for (int i = 0; i < r.Cells.Count; i++)
            {
                var col = (GridColumn)dgv.Columns[i].Tag;
                var cell = r.Cells[i];
                cell.Value = Value(rows[handle], col);
                var a = new AppearanceObject { BackColor = rowApp.BackColor, ForeColor = rowApp.ForeColor };
                RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(handle, col, a));
                cell.Style.BackColor = a.BackColor;
                cell.Style.ForeColor = cell.Style.SelectionForeColor = a.ForeColor;
            }
        }

        object Value(object row, GridColumn col)
        {
            if (col.UnboundType == UnboundColumnType.Bound) return Property(row, col)?.GetValue(row);
            var e = new CustomColumnDataEventArgs(col, row, true);
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        static PropertyDescriptor Property(object row, GridColumn col)
            => row == null ? null : TypeDescriptor.GetProperties(row).Find(col.FieldName, true);

        // Auto-filter row: text cells keep rows whose text contains the typed text (any case);
        // check cells are three-state (indeterminate = no filter).
        bool Passes(object row)
        {
            foreach (var f in filters)
            {
                var v = Value(row, f.Key);
                bool ok = f.Value is bool b ? v is bool vb && vb == b
                    : (Convert.ToString(v) ?? "").IndexOf((string)f.Value, StringComparison.CurrentCultureIgnoreCase) >= 0;
                if (!ok) return false;
            }
            return true;
        }

        void FilterChanged(Control f)
        {
            if (clearing) return;
            var col = (GridColumn)f.Tag;
            object v = f is CheckBox cb ? (cb.CheckState == CheckState.Indeterminate ? null : (object)cb.Checked)
                : f.Text.Length == 0 ? null : f.Text;
            if (v == null) filters.Remove(col); else filters[col] = v;
            Rebuild(true);
        }

        void Click(int rowIndex, int colIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgv.RowCount) return;
            int h = Handle(rowIndex);
            if (h < 0)
            {
                string k = groups[-1 - h];
                if (!toggled.Remove(k)) toggled.Add(k);
                Rebuild(true);
                return;
            }
            if (colIndex < 0) return;
            var col = (GridColumn)dgv.Columns[colIndex].Tag;
            var p = Property(rows[h], col);
            if (!(col.ColumnEdit is RepositoryItemCheckEdit) || !OptionsBehavior.Editable || !col.OptionsColumn.AllowEdit
                || col.OptionsColumn.ReadOnly || p == null || p.IsReadOnly) return;
            if (dgv.CurrentCellAddress != new Point(colIndex, rowIndex)) dgv.CurrentCell = dgv[colIndex, rowIndex];
            var ce = new CancelEventArgs();
            ShowingEditor?.Invoke(this, ce);
            if (ce.Cancel) return;
            object value = !(p.GetValue(rows[h]) is bool on && on);
            p.SetValue(rows[h], value);
            RefreshRow(h);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(h, col));
            if (filters.ContainsKey(col)) Rebuild(true);
        }

        // Builds the DataGridView's columns (and the filter row's cells) when the shown columns change.
        void BuildColumns()
        {
            var shown = Columns.Where(c => c.Visible && c.GroupIndex < 0).OrderBy(c => c.VisibleIndex).ToList();
            string sig = string.Join("|", shown.Select(c => c.FieldName + "," + c.Caption + "," + c.Width + "," + c.OptionsColumn.FixedWidth))
                + OptionsView.ShowAutoFilterRow + OptionsView.RowAutoHeight;
            if (sig == layout) return;
            layout = sig;
            dgv.Rows.Clear();
            dgv.Columns.Clear();
            grid.FilterRow.Controls.Clear();
            filters.Clear();
            var hp = Appearance.HeaderPanel;
            var hs = dgv.ColumnHeadersDefaultCellStyle;
            if (!hp.BackColor.IsEmpty) hs.BackColor = hp.BackColor;
            if (!hp.ForeColor.IsEmpty) hs.ForeColor = hp.ForeColor;
            if (hp.Font != null) hs.Font = hp.Font;
            foreach (var c in shown)
            {
                bool check = c.ColumnEdit is RepositoryItemCheckEdit;
                DataGridViewColumn dc = check ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                dc.Tag = c;
                dc.HeaderText = !c.OptionsColumn.ShowCaption ? "" : string.IsNullOrEmpty(c.Caption) ? c.FieldName : c.Caption;
                // Clicking a header never sorts in this stub. DevExpress's GridView sorts by a
                // column when its header is clicked, unless sorting is turned off.
                dc.SortMode = DataGridViewColumnSortMode.NotSortable;
                dc.Width = c.Width;
                Style(dc.DefaultCellStyle, c.AppearanceCell);
                Style(dc.HeaderCell.Style, c.AppearanceHeader);
                dgv.Columns.Add(dc);
                Control f = check ? new CheckBox { ThreeState = true, CheckState = CheckState.Indeterminate, CheckAlign = ContentAlignment.MiddleCenter }
                    : (Control)new TextBox();
                f.Tag = c;
                if (f is CheckBox box) box.CheckStateChanged += (s, e) => FilterChanged(box);
                else f.TextChanged += (s, e) => FilterChanged(f);
                grid.FilterRow.Controls.Add(f);
            }
            grid.FilterRow.Visible = OptionsView.ShowAutoFilterRow;
            FitColumns();
        }

        // Column auto width: the columns without a fixed width share, by their Width, the room
        // that the others leave.
        void FitColumns()
        {
            var all = dgv.Columns.Cast<DataGridViewColumn>().ToList();
            var free = all.Where(c => !((GridColumn)c.Tag).OptionsColumn.FixedWidth).ToList();
            bool bar = dgv.Controls.OfType<VScrollBar>().Any(v => v.Visible);
            int room = dgv.ClientSize.Width - 2 - (bar ? SystemInformation.VerticalScrollBarWidth : 0) - all.Except(free).Sum(c => c.Width);
            int weight = Math.Max(1, free.Sum(c => ((GridColumn)c.Tag).Width));
            foreach (var c in free) c.Width = Math.Max(40, room * ((GridColumn)c.Tag).Width / weight);
            PlaceFilters();
        }

        static void Style(DataGridViewCellStyle s, AppearanceObject a)
        {
            if (a.Font != null) s.Font = a.Font;
            if (a.TextOptions.HAlignment == HorzAlignment.Near) s.Alignment = DataGridViewContentAlignment.MiddleLeft;
            if (a.TextOptions.HAlignment == HorzAlignment.Center) s.Alignment = DataGridViewContentAlignment.MiddleCenter;
            if (a.TextOptions.WordWrap == WordWrap.Wrap) s.WrapMode = DataGridViewTriState.True;
        }

        void PlaceFilters()
        {
            if (grid == null || !OptionsView.ShowAutoFilterRow) return;
            int x = 1 - dgv.HorizontalScrollingOffset;
            for (int i = 0; i < grid.FilterRow.Controls.Count && i < dgv.ColumnCount; i++)
            {
                grid.FilterRow.Controls[i].SetBounds(x, 0, dgv.Columns[i].Width, grid.FilterRow.Height);
                x += dgv.Columns[i].Width;
            }
        }

        // RowAutoHeight: each row is as high as its word-wrapped cells need.
        void FitRowHeights()
        {
            if (!OptionsView.RowAutoHeight) return;
            foreach (DataGridViewRow r in dgv.Rows)
            {
                int height = dgv.RowTemplate.Height;
                foreach (DataGridViewColumn c in dgv.Columns)
                    if (c.DefaultCellStyle.WrapMode == DataGridViewTriState.True && (int)r.Tag >= 0)
                        height = Math.Max(height, 6 + TextRenderer.MeasureText(Convert.ToString(r.Cells[c.Index].Value),
                            c.DefaultCellStyle.Font ?? dgv.Font, new Size(c.Width - 4, int.MaxValue), TextFormatFlags.WordBreak).Height);
                if (r.Height != height) r.Height = height;
            }
        }

        // Word-wrapped cells are drawn here (the DataGridView under Mono draws one line). Group rows:
        // a shaded band with the grouping column's caption and the group's value.
        void PaintCell(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0) return;
            if (Handle(e.RowIndex) >= 0)
            {
                if (e.ColumnIndex < 0 || e.CellStyle.WrapMode != DataGridViewTriState.True) return;
                e.Paint(e.ClipBounds, e.PaintParts & ~DataGridViewPaintParts.ContentForeground);
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font, Rectangle.Inflate(e.CellBounds, -2, -3),
                    selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
                e.Handled = true;
                return;
            }
            var g = e.Graphics;
            var b = e.CellBounds;
            g.FillRectangle(Brushes.Gainsboro, b);
            g.DrawLine(Pens.Silver, b.Left, b.Bottom - 1, b.Right, b.Bottom - 1);
            string k = groups[-1 - Handle(e.RowIndex)];
            string text = (Expanded(k) ? "▼  " : "►  ") + GroupColumn?.Caption + ": " + k;
            int left = b.Left - dgv.Columns.Cast<DataGridViewColumn>().Where(c => c.Index < e.ColumnIndex).Sum(c => c.Width);
            var clip = g.Clip;
            g.SetClip(b);
            bold = bold ?? new Font(dgv.Font, FontStyle.Bold);
            using (var sf = new StringFormat { LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
                g.DrawString(text, bold, Brushes.Black, new RectangleF(left + 6, b.Top, 2000, b.Height), sf);
            g.Clip = clip;
            e.Handled = true;
        }
    }
}
