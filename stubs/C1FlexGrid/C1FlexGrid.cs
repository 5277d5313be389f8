// Stand-in for the C1.Win.C1FlexGrid grid library of another maker, which cannot be had here.
// A plain owner-painted grid: fixed header rows with column captions, rows and tree nodes that
// collapse and expand by a click on their symbol, a vertical scroll bar, row selection, owner
// drawing, and cell editing with text boxes, drop-down lists, cell buttons, check boxes and
// column editors. Only what the gateway's forms use is here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : Control, ISupportInitialize
    {
        private readonly RowCollection rows;
        private readonly ColumnCollection cols;
        private readonly CellStyleCollection styles = new CellStyleCollection();
        private readonly GridTree tree = new GridTree();
        private readonly VScrollBar vScroll = new VScrollBar();
        private CellRange selection;
        private string columnInfo;
        private string styleInfo;
        private Control activeEditor;
        private Button cellButton;
        private int editRow = -1, editCol = -1;

        public AllowDraggingEnum AllowDragging { get; set; }
        public AllowResizingEnum AllowResizing { get; set; }
        public AllowSortingEnum AllowSorting { get; set; }
        public AllowMergingEnum AllowMerging { get; set; }
        public HighLightEnum HighLight { get; set; }
        public ScrollFlags ScrollOptions { get; set; }
        public SelectionModeEnum SelectionMode { get; set; }
        public DrawModeEnum DrawMode { get; set; }
        public FocusRectEnum FocusRect { get; set; }
        public bool AllowEditing { get; set; }
        public bool ExtendLastCol { get; set; }
        public bool ShowCursor { get; set; }

        public event RowColEventHandler BeforeEdit;
        public event RowColEventHandler AfterEdit;
        public event RowColEventHandler CellButtonClick;
        public event RowColEventHandler CellChanged;
        public event ValidateEditEventHandler ValidateEdit;
        public event EventHandler ChangeEdit;
        public event RangeEventHandler BeforeRowColChange;
        public event RangeEventHandler BeforeSelChange;
        public event RangeEventHandler AfterSelChange;
        public event EventHandler RowColChange;
        public event OwnerDrawCellEventHandler OwnerDrawCell;

        public C1FlexGrid()
        {
            rows = new RowCollection(this);
            cols = new ColumnCollection(this);
            AllowEditing = true;
            HighLight = HighLightEnum.Always;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            vScroll.Dock = DockStyle.Right;
            vScroll.Scroll += delegate { Invalidate(); };
            Controls.Add(vScroll);
            Cols.Count = 10;
            Cols.Fixed = 1;
            Rows.Count = 50;
        }

        public RowCollection Rows { get { return rows; } }
        public ColumnCollection Cols { get { return cols; } }
        public CellStyleCollection Styles { get { return styles; } }
        public GridTree Tree { get { return tree; } }
        public CellRange Selection { get { return selection; } }

        /// <summary>The active cell editor, or null while no cell is being edited.</summary>
        public Control Editor { get { return activeEditor; } }

        public object this[int row, int col]
        {
            get { return rows[row][col]; }
            set { rows[row][col] = value; }
        }

        /// <summary>
        /// "count,fixed,...,Columns:index{Width:n;Caption:"text";DataType:System.Boolean;}\t..."
        /// </summary>
        public string ColumnInfo
        {
            get { return columnInfo; }
            set
            {
                columnInfo = value;
                string[] head = value.Split(',');
                Cols.Count = int.Parse(head[0]);
                Cols.Fixed = int.Parse(head[1]);
                foreach (Match m in Regex.Matches(value, @"(\d+)\{([^}]*)\}"))
                {
                    Column col = Cols[int.Parse(m.Groups[1].Value)];
                    foreach (string prop in m.Groups[2].Value.Split(';'))
                    {
                        int colon = prop.IndexOf(':');
                        if (colon <= 0) continue;
                        string key = prop.Substring(0, colon);
                        string text = prop.Substring(colon + 1).Trim('"');
                        switch (key)
                        {
                            case "Width": col.Width = int.Parse(text); break;
                            case "Caption": col.Caption = text; break;
                            case "Name": col.Name = text; break;
                            case "DataType": col.DataType = Type.GetType(text); break;
                            case "AllowEditing": col.AllowEditing = bool.Parse(text); break;
                        }
                    }
                }
            }
        }

        public string StyleInfo
        {
            get { return styleInfo; }
            set { styleInfo = value; styles.Parse(value); Invalidate(); }
        }

        public void BeginInit() { }
        public void EndInit() { }

        internal void OnRowsChanged()
        {
            if (selection.grid == null && rows.Count > rows.Fixed)
            {
                selection = MakeRange(rows.Fixed, cols.Fixed);
            }
            Invalidate();
        }

        private CellRange MakeRange(int row, int col)
        {
            return new CellRange { grid = this, r1 = row, r2 = row, c1 = col, c2 = col };
        }

        public CellRange GetCellRange(int row, int col)
        {
            return MakeRange(row, col);
        }

        public void SetColEditor(Control editor, int col)
        {
            cols[col].Editor = editor;
        }

        #region layout

        private int RowHeight
        {
            get { return rows.DefaultSize > 0 ? rows.DefaultSize : 18; }
        }

        /// <summary>Scrollable rows that no collapsed node hides, in order.</summary>
        private List<int> VisibleRows()
        {
            List<int> list = new List<int>();
            int hideBelow = int.MaxValue;
            for (int i = rows.Fixed; i < rows.Count; i++)
            {
                Row row = rows[i];
                if (row.IsNode && row.level <= hideBelow) hideBelow = int.MaxValue;
                if (hideBelow != int.MaxValue) continue;
                list.Add(i);
                if (row.IsNode && row.collapsed) hideBelow = row.level;
            }
            return list;
        }

        private int DataWidth
        {
            get { return ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0); }
        }

        internal int GetDisplayWidth(int col)
        {
            if (ExtendLastCol && col == cols.Count - 1)
            {
                return Math.Max(cols[col].Width, DataWidth - ColLeft(col));
            }
            return cols[col].Width;
        }

        private int ColLeft(int col)
        {
            int x = 0;
            for (int c = 0; c < col; c++) x += cols[c].Width;
            return x;
        }

        private int PageRows
        {
            get { return Math.Max(1, (ClientSize.Height - rows.Fixed * RowHeight) / RowHeight); }
        }

        public int TopRow
        {
            get
            {
                List<int> visible = VisibleRows();
                return visible.Count == 0 ? -1 : visible[Math.Min(vScroll.Value, visible.Count - 1)];
            }
        }

        public int BottomRow
        {
            get
            {
                List<int> visible = VisibleRows();
                return visible.Count == 0 ? -1 : visible[Math.Min(vScroll.Value + PageRows, visible.Count) - 1];
            }
        }

        private void UpdateScrollBar(int visibleCount)
        {
            int max = Math.Max(0, visibleCount - PageRows);
            vScroll.Maximum = max + vScroll.LargeChange - 1;
            vScroll.LargeChange = Math.Max(1, PageRows);
            vScroll.Maximum = max + vScroll.LargeChange - 1;
            if (vScroll.Value > max) vScroll.Value = max;
            vScroll.Visible = (ScrollOptions & ScrollFlags.AlwaysVisible) != 0 || max > 0;
        }

        /// <summary>Scrolls so that the row is shown; collapsed parents stay collapsed.</summary>
        public void ShowCell(int row, int col)
        {
            List<int> visible = VisibleRows();
            int pos = visible.IndexOf(row);
            if (pos < 0) return;
            UpdateScrollBar(visible.Count);
            if (pos < vScroll.Value) vScroll.Value = pos;
            else if (pos >= vScroll.Value + PageRows) vScroll.Value = Math.Min(pos - PageRows + 1, Math.Max(0, visible.Count - PageRows));
            Invalidate();
        }

        public void AutoSizeCols()
        {
            using (Graphics g = CreateGraphics())
            {
                for (int c = 0; c < cols.Count; c++)
                {
                    int width = 20;
                    foreach (Row row in rows)
                    {
                        width = Math.Max(width, TextRenderer.MeasureText(g, GetDataDisplay(row.Index, c), Font).Width + 8);
                    }
                    cols[c].Width = width;
                }
            }
        }

        /// <summary>Row and column under a client point, or -1.</summary>
        private void HitTest(Point p, out int row, out int col)
        {
            row = -1;
            col = -1;
            int line = p.Y / RowHeight;
            if (line < rows.Fixed) row = line < rows.Count ? line : -1;
            else
            {
                List<int> visible = VisibleRows();
                int pos = vScroll.Value + line - rows.Fixed;
                if (pos < visible.Count) row = visible[pos];
            }
            for (int c = 0, x = 0; c < cols.Count; c++)
            {
                int w = GetDisplayWidth(c);
                if (p.X >= x && p.X < x + w) { col = c; break; }
                x += w;
            }
        }

        private Rectangle CellBounds(int row, int col)
        {
            int y;
            if (row < rows.Fixed) y = row * RowHeight;
            else y = (rows.Fixed + VisibleRows().IndexOf(row) - vScroll.Value) * RowHeight;
            return new Rectangle(ColLeft(col), y, GetDisplayWidth(col), RowHeight);
        }

        #endregion

        #region painting

        public string GetDataDisplay(int row, int col)
        {
            object value = rows[row][col];
            return value == null ? "" : value.ToString();
        }

        private CellStyle StyleOf(int row, int col)
        {
            CellStyle style;
            if (rows[row].cellStyles.TryGetValue(col, out style) && style != null) return style;
            if (rows[row].Style != null) return rows[row].Style;
            return styles[row < rows.Fixed || col < cols.Fixed ? "Fixed" : "Normal"];
        }

        private bool IsHighlighted(int row)
        {
            if (HighLight == HighLightEnum.Never || (HighLight == HighLightEnum.WithFocus && !ContainsFocus)) return false;
            return selection.IsValid && row >= rows.Fixed && row >= selection.r1 && row <= selection.r2;
        }

        internal void DrawCellParts(Graphics g, int row, int col, Rectangle bounds, DrawCellFlags flags)
        {
            CellStyle style = StyleOf(row, col);
            bool fixedCell = row < rows.Fixed || col < cols.Fixed;
            bool highlighted = IsHighlighted(row);
            if ((flags & DrawCellFlags.Background) != 0)
            {
                Color back = highlighted ? SystemColors.Highlight
                    : !style.BackColor.IsEmpty ? style.BackColor
                    : fixedCell ? SystemColors.Control : BackColor;
                using (Brush brush = new SolidBrush(back)) g.FillRectangle(brush, bounds);
            }
            if ((flags & DrawCellFlags.Border) != 0)
            {
                g.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
                g.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
            }
            if ((flags & DrawCellFlags.Content) == 0) return;

            Rectangle text = bounds;
            Row r = rows[row];
            if (!fixedCell && col == tree.Column && r.IsNode)
            {
                int indent = tree.Indent > 0 ? tree.Indent : 16;
                text.X += indent * r.level;
                if (r.Node.Children > 0)
                {
                    Image symbol = r.collapsed ? tree.NodeImageCollapsed : tree.NodeImageExpanded;
                    Rectangle box = new Rectangle(text.X + 3, text.Y + (text.Height - 9) / 2, 9, 9);
                    if (symbol != null) g.DrawImage(symbol, box);
                    g.DrawRectangle(SystemPens.ControlDarkDark, box);
                    g.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.X + 7, box.Y + 4);
                    if (r.collapsed) g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Y + 7);
                }
                text.X += indent;
                if (r.image != null)
                {
                    g.DrawImage(r.image, new Rectangle(text.X, text.Y + 1, text.Height - 2, text.Height - 2));
                    text.X += text.Height;
                }
                text.Width = bounds.Right - text.X;
            }
            object value = r[col];
            if (!fixedCell && value is bool)
            {
                ControlPaint.DrawCheckBox(g, new Rectangle(text.X + 3, text.Y + (text.Height - 13) / 2, 13, 13),
                    (bool)value ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
                return;
            }
            Color fore = highlighted ? SystemColors.HighlightText : !style.ForeColor.IsEmpty ? style.ForeColor : ForeColor;
            TextRenderer.DrawText(g, GetDataDisplay(row, col), style.Font ?? Font, text, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            List<int> visible = VisibleRows();
            UpdateScrollBar(visible.Count);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            List<int> shown = new List<int>();
            for (int i = 0; i < rows.Fixed && i < rows.Count; i++) shown.Add(i);
            for (int pos = vScroll.Value; pos < visible.Count && shown.Count * RowHeight < ClientSize.Height; pos++) shown.Add(visible[pos]);
            for (int line = 0; line < shown.Count; line++)
            {
                int x = 0;
                for (int c = 0; c < cols.Count && x < DataWidth; c++)
                {
                    Rectangle bounds = new Rectangle(x, line * RowHeight, GetDisplayWidth(c), RowHeight);
                    x += bounds.Width;
                    if (DrawMode == DrawModeEnum.OwnerDraw && OwnerDrawCell != null)
                    {
                        OwnerDrawCellEventArgs args = new OwnerDrawCellEventArgs(this, g, shown[line], c, bounds);
                        OwnerDrawCell(this, args);
                        if (args.drawn) continue;
                    }
                    DrawCellParts(g, shown[line], c, bounds, DrawCellFlags.All);
                }
            }
        }

        #endregion

        #region selection and editing

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int row, col;
            HitTest(e.Location, out row, out col);
            if (row < rows.Fixed || col < 0) return;
            Row r = rows[row];
            if (col == tree.Column && r.IsNode && r.Node.Children > 0)
            {
                int indent = tree.Indent > 0 ? tree.Indent : 16;
                int left = ColLeft(col) + indent * r.level;
                if (e.X >= left && e.X < left + indent)
                {
                    r.collapsed = !r.collapsed;
                    Invalidate();
                    return;
                }
            }
            Select(row, col);
            if (e.Button == MouseButtons.Left && e.Clicks == 1 && r[col] is bool) StartEditing(row, col);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int row, col;
            HitTest(e.Location, out row, out col);
            if (row >= rows.Fixed && col >= 0 && !(rows[row][col] is bool)) StartEditing(row, col);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int value = vScroll.Value - Math.Sign(e.Delta) * 3;
            vScroll.Value = Math.Max(0, Math.Min(value, vScroll.Maximum - vScroll.LargeChange + 1));
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            List<int> visible = VisibleRows();
            int pos = visible.IndexOf(selection.r1);
            if (e.KeyCode == Keys.Down && pos + 1 < visible.Count) Select(visible[pos + 1], selection.c1);
            else if (e.KeyCode == Keys.Up && pos > 0) Select(visible[pos - 1], selection.c1);
            else if (e.KeyCode == Keys.F2 && selection.IsValid) StartEditing(selection.r1, selection.c1);
        }

        public void Select(int row, int col)
        {
            CellRange range = MakeRange(row, col);
            RangeEventArgs args = new RangeEventArgs(selection, range);
            if (BeforeRowColChange != null) BeforeRowColChange(this, args);
            if (BeforeSelChange != null) BeforeSelChange(this, args);
            if (args.Cancel) return;
            selection = range;
            ShowCell(row, col);
            if (AfterSelChange != null) AfterSelChange(this, args);
            if (RowColChange != null) RowColChange(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>
        /// Starts editing a cell: BeforeEdit may cancel; a Boolean cell toggles at once; ComboList
        /// "..." raises CellButtonClick only, "|..." gives a text box with a button, "a|b" a
        /// drop-down list; a column editor set with SetColEditor is used as it is.
        /// </summary>
        public void StartEditing(int row, int col)
        {
            FinishEditing(true);
            if (!AllowEditing || !cols[col].AllowEditing || row < rows.Fixed) return;
            RowColEventArgs args = new RowColEventArgs(row, col);
            if (BeforeEdit != null) BeforeEdit(this, args);
            if (args.Cancel) return;
            object value = rows[row][col];
            if (value is bool || cols[col].DataType == typeof(bool))
            {
                rows[row][col] = !(value is bool && (bool)value);
                RaiseAfterEdit(row, col);
                return;
            }
            string list = cols[col].ComboList;
            if (list == "...")
            {
                if (CellButtonClick != null) CellButtonClick(this, new RowColEventArgs(row, col));
                return;
            }
            Rectangle bounds = CellBounds(row, col);
            Control editor = cols[col].Editor;
            if (editor == null && !string.IsNullOrEmpty(list) && !list.StartsWith("|"))
            {
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                combo.Items.AddRange(list.Split('|'));
                combo.SelectedItem = value as string;
                editor = combo;
            }
            else if (editor == null)
            {
                editor = new TextBox { Text = value == null ? "" : value.ToString() };
            }
            if (list == "|...")
            {
                cellButton = new Button { Text = "...", Bounds = new Rectangle(bounds.Right - bounds.Height, bounds.Y, bounds.Height, bounds.Height) };
                cellButton.Click += delegate
                {
                    FinishEditing(false);
                    if (CellButtonClick != null) CellButtonClick(this, new RowColEventArgs(row, col));
                };
                bounds.Width -= bounds.Height;
                Controls.Add(cellButton);
            }
            editRow = row;
            editCol = col;
            activeEditor = editor;
            editor.Bounds = bounds;
            editor.Visible = true;
            if (editor.Parent != this) Controls.Add(editor);
            editor.BringToFront();
            editor.KeyDown += Editor_KeyDown;
            editor.TextChanged += Editor_TextChanged;
            editor.Leave += Editor_Leave;
            editor.Focus();
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) { e.Handled = true; FinishEditing(true); }
            else if (e.KeyCode == Keys.Escape) { e.Handled = true; FinishEditing(false); }
        }

        private void Editor_TextChanged(object sender, EventArgs e)
        {
            if (ChangeEdit != null) ChangeEdit(this, EventArgs.Empty);
        }

        private void Editor_Leave(object sender, EventArgs e)
        {
            if (cellButton == null || !cellButton.Focused) FinishEditing(true);
        }

        /// <summary>
        /// Ends the active edit. On commit, ValidateEdit may cancel, which keeps the editor open;
        /// otherwise the text is stored and AfterEdit and CellChanged follow.
        /// </summary>
        public bool FinishEditing(bool commit)
        {
            Control editor = activeEditor;
            if (editor == null) return true;
            int row = editRow, col = editCol;
            if (commit)
            {
                ValidateEditEventArgs args = new ValidateEditEventArgs(row, col);
                if (ValidateEdit != null) ValidateEdit(this, args);
                if (args.Cancel)
                {
                    editor.Focus();
                    return false;
                }
            }
            activeEditor = null;
            editor.KeyDown -= Editor_KeyDown;
            editor.TextChanged -= Editor_TextChanged;
            editor.Leave -= Editor_Leave;
            editor.Visible = false;
            if (cellButton != null)
            {
                Controls.Remove(cellButton);
                cellButton.Dispose();
                cellButton = null;
            }
            if (editor != cols[col].Editor)
            {
                Controls.Remove(editor);
            }
            Focus();
            if (commit)
            {
                rows[row][col] = editor.Text;
                RaiseAfterEdit(row, col);
            }
            return true;
        }

        private void RaiseAfterEdit(int row, int col)
        {
            if (AfterEdit != null) AfterEdit(this, new RowColEventArgs(row, col));
            if (CellChanged != null) CellChanged(this, new RowColEventArgs(row, col));
            Invalidate();
        }

        #endregion
    }
}
