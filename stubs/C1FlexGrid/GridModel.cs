// Stand-in for the C1.Win.C1FlexGrid grid library of another maker, which cannot be had here.
// This file holds the grid's data model: rows, columns, tree nodes, styles, ranges and the
// event types the gateway's forms use. C1FlexGrid.cs holds the control that shows and edits it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    /// <summary>
    /// Keeps the grid's model as plain in-memory lists: cell values and cell styles sit in per-row
    /// dictionaries keyed by column index, and a tree exists only as IsNode rows with a level, so
    /// each node walk scans the row list outward from the node's own row. Node insertion and tree
    /// navigation handle fewer positions than C1FlexGrid does, as noted at those members.
    /// </summary>
    public enum AllowDraggingEnum { None, Columns, Rows, Both }
    public enum AllowResizingEnum { None, Columns, Rows, Both }
    public enum AllowSortingEnum { None, Free }
    public enum AllowMergingEnum { None, Free, Nodes }
    public enum HighLightEnum { Always, WithFocus, Never }
    public enum SelectionModeEnum { Default, Cell, CellRange, Row, RowRange, Column, ColumnRange, ListBox }
    public enum DrawModeEnum { Normal, OwnerDraw }
    public enum FocusRectEnum { None, Light, Heavy, Solid, Raised, Inset }
    public enum NodeTypeEnum { Root, Parent, FirstChild, LastChild, FirstSibling, LastSibling, PrevSibling, NextSibling }
    [Flags] public enum ScrollFlags { None = 0, AlwaysVisible = 1 }
    [Flags] public enum TreeStyleFlags { None = 0, Lines = 1, Symbols = 2 }
    [Flags] public enum DrawCellFlags { Border = 1, Background = 2, Content = 4, All = 7 }

    public class CellStyle
    {
        public string Name { get; internal set; }
        public Color BackColor = Color.Empty;
        public Color ForeColor = Color.Empty;
        public Font Font;
    }

    /// <summary>
    /// Named styles, read from the StyleInfo string: entries "Name{Prop:Value;...}" separated by
    /// tabs. BackColor, ForeColor and Font are understood; other properties are ignored.
    /// </summary>
    public class CellStyleCollection
    {
        private readonly Dictionary<string, CellStyle> styles = new Dictionary<string, CellStyle>();

        public CellStyle this[string name]
        {
            get
            {
                CellStyle style;
                if (!styles.TryGetValue(name, out style))
                {
                    style = new CellStyle { Name = name };
                    styles[name] = style;
                }
                return style;
            }
        }

        internal void Parse(string info)
        {
            foreach (string entry in (info ?? "").Split('\t'))
            {
                int open = entry.IndexOf('{');
                if (open <= 0) continue;
                CellStyle style = this[entry.Substring(0, open).Trim()];
                foreach (string prop in entry.Substring(open + 1).TrimEnd('}').Split(';'))
                {
                    int colon = prop.IndexOf(':');
                    if (colon <= 0) continue;
                    string key = prop.Substring(0, colon).Trim();
                    string value = prop.Substring(colon + 1).Trim().Trim('"');
                    try
                    {
                        if (key == "BackColor") style.BackColor = (Color)new ColorConverter().ConvertFromInvariantString(value);
                        else if (key == "ForeColor") style.ForeColor = (Color)new ColorConverter().ConvertFromInvariantString(value);
                        else if (key == "Font") style.Font = (Font)new FontConverter().ConvertFromInvariantString(value);
                    }
                    catch (Exception)
                    {
                        // a value this stand-in cannot read keeps the default look
                    }
                }
            }
        }
    }

    public class Column
    {
        internal C1FlexGrid grid;
        private int width = 75;
        public int Index { get; internal set; }
        public string Name { get; set; }
        public Type DataType { get; set; }
        public string ComboList { get; set; }
        public Control Editor { get; set; }
        public bool AllowEditing = true;

        public int Width
        {
            get { return width; }
            set { width = value; grid.Invalidate(); }
        }

        public string Caption
        {
            get { return grid.Rows.Fixed > 0 ? grid.Rows[0][Index] as string : Name; }
            set { if (grid.Rows.Fixed > 0) grid.Rows[0][Index] = value; }
        }

        /// <summary>The width on screen: the last column stretches to the grid's edge with ExtendLastCol.</summary>
        public int WidthDisplay
        {
            get { return grid.GetDisplayWidth(Index); }
        }
    }

    public class ColumnCollection : IEnumerable<Column>
    {
        private readonly C1FlexGrid grid;
        private readonly List<Column> cols = new List<Column>();
        public int Fixed { get; set; }

        internal ColumnCollection(C1FlexGrid _grid)
        {
            grid = _grid;
        }

        public Column this[int index]
        {
            get { return cols[index]; }
        }

        public int Count
        {
            get { return cols.Count; }
            set
            {
                while (cols.Count < value) cols.Add(new Column { grid = grid, Index = cols.Count });
                while (cols.Count > value) cols.RemoveAt(cols.Count - 1);
                grid.Invalidate();
            }
        }

        public IEnumerator<Column> GetEnumerator() { return cols.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return cols.GetEnumerator(); }
    }

    public class Row
    {
        internal C1FlexGrid grid;
        internal readonly Dictionary<int, object> data = new Dictionary<int, object>();
        internal readonly Dictionary<int, CellStyle> cellStyles = new Dictionary<int, CellStyle>();
        internal int level;
        internal bool collapsed;
        internal Image image;
        private Node node;
        private CellStyle style;

        public object UserData { get; set; }
        public bool IsNode { get; set; }

        public int Index
        {
            get { return grid.Rows.IndexOf(this); }
        }

        public object this[int col]
        {
            get { object value; return data.TryGetValue(col, out value) ? value : null; }
            set { data[col] = value; grid.Invalidate(); }
        }

        public CellStyle Style
        {
            get { return style; }
            set { style = value; grid.Invalidate(); }
        }

        public Node Node
        {
            get { return node ?? (node = new Node(this)); }
        }
    }

    /// <summary>
    /// A tree node is a row with IsNode set; its children are the rows below it with a deeper
    /// level, up to the next row of its own level or higher.
    /// </summary>
    public class Node
    {
        private readonly Row row;

        internal Node(Row _row)
        {
            row = _row;
        }

        public Row Row { get { return row; } }
        public object Key { get; set; }

        public int Level
        {
            get { return row.level; }
            set { row.level = value; row.grid.Invalidate(); }
        }

        public bool Expanded
        {
            get { return !row.collapsed; }
            set { row.collapsed = !value; row.grid.Invalidate(); }
        }

        public Image Image
        {
            get { return row.image; }
            set { row.image = value; row.grid.Invalidate(); }
        }

        /// <summary>Index of the last row below this node that belongs to it.</summary>
        internal int LastDescendantIndex()
        {
            RowCollection rows = row.grid.Rows;
            int i = row.Index + 1;
            while (i < rows.Count && rows[i].IsNode && rows[i].level > row.level) i++;
            return i - 1;
        }

        public int Children
        {
            get
            {
                int count = 0;
                for (Node child = GetNode(NodeTypeEnum.FirstChild); child != null; child = child.GetNode(NodeTypeEnum.NextSibling)) count++;
                return count;
            }
        }

        public Node AddNode(NodeTypeEnum _type, string _text)
        {
            return AddNode(_type, _text, null, null);
        }

        public Node AddNode(NodeTypeEnum _type, string _text, object _key, Image _image)
        {
            RowCollection rows = row.grid.Rows;
            // Only FirstChild gets its own position here. Every other type, NextSibling and Parent
            // included, inserts the row after this node's last descendant as its last child at
            // level + 1. C1FlexGrid instead places the new node where the type says relative to
            // this node, for example as a sibling.
            int index = _type == NodeTypeEnum.FirstChild ? row.Index + 1 : LastDescendantIndex() + 1;
            Row newRow = rows.Insert(index);
            newRow.IsNode = true;
            newRow.level = row.level + 1;
            newRow[row.grid.Tree.Column] = _text;
            newRow.image = _image;
            newRow.Node.Key = _key;
            return newRow.Node;
        }

        public Node GetNode(NodeTypeEnum _type)
        {
            RowCollection rows = row.grid.Rows;
            int index = row.Index;
            switch (_type)
            {
                case NodeTypeEnum.Parent:
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (rows[i].IsNode && rows[i].level < row.level) return rows[i].Node;
                    }
                    return null;
                case NodeTypeEnum.FirstChild:
                    if (index + 1 < rows.Count && rows[index + 1].IsNode && rows[index + 1].level == row.level + 1) return rows[index + 1].Node;
                    return null;
                case NodeTypeEnum.NextSibling:
                    int next = LastDescendantIndex() + 1;
                    if (next < rows.Count && rows[next].IsNode && rows[next].level == row.level) return rows[next].Node;
                    return null;
                // In this stub, Root, LastChild, FirstSibling, LastSibling and PrevSibling throw
                // NotSupportedException. C1FlexGrid differs: it returns the node in that position,
                // or null when there is none.
                default:
                    throw new NotSupportedException(_type.ToString());
            }
        }

        public void RemoveNode()
        {
            RowCollection rows = row.grid.Rows;
            int first = row.Index;
            for (int i = LastDescendantIndex(); i >= first; i--) rows.Remove(i);
        }
    }

    public class RowCollection : IEnumerable<Row>
    {
        private readonly C1FlexGrid grid;
        private readonly List<Row> rows = new List<Row>();
        public int Fixed { get; set; }
        public int DefaultSize { get; set; }
        public int MaxSize { get; set; }
        public int MinSize { get; set; }

        internal RowCollection(C1FlexGrid _grid)
        {
            grid = _grid;
            Fixed = 1;
            DefaultSize = 18;
        }

        public Row this[int index]
        {
            get { return rows[index]; }
        }

        public int Count
        {
            get { return rows.Count; }
            set
            {
                while (rows.Count < value) Add();
                while (rows.Count > value) Remove(rows.Count - 1);
            }
        }

        internal int IndexOf(Row _row)
        {
            return rows.IndexOf(_row);
        }

        public Row Add()
        {
            return Insert(rows.Count);
        }

        public Row Insert(int index)
        {
            Row row = new Row { grid = grid };
            rows.Insert(index, row);
            grid.OnRowsChanged();
            return row;
        }

        public void Remove(int index)
        {
            rows.RemoveAt(index);
            grid.OnRowsChanged();
        }

        public IEnumerator<Row> GetEnumerator() { return rows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return rows.GetEnumerator(); }
    }

    public class GridTree
    {
        public int Column { get; set; }
        public int Indent { get; set; }
        public Image NodeImageCollapsed { get; set; }
        public Image NodeImageExpanded { get; set; }
        public TreeStyleFlags Style { get; set; }
        public Color LineColor { get; set; }

        public GridTree()
        {
            Indent = 16;
        }
    }

    public struct CellRange
    {
        internal C1FlexGrid grid;
        public int r1, c1, r2, c2;

        public bool IsValid
        {
            get
            {
                return grid != null && r1 >= 0 && r2 >= r1 && r2 < grid.Rows.Count
                    && c1 >= 0 && c2 >= c1 && c2 < grid.Cols.Count;
            }
        }

        /// <summary>Sets the style of every cell in the range.</summary>
        public CellStyle Style
        {
            get { return IsValid ? (grid.Rows[r1].cellStyles.ContainsKey(c1) ? grid.Rows[r1].cellStyles[c1] : null) : null; }
            set
            {
                for (int r = r1; r <= r2; r++)
                    for (int c = c1; c <= c2; c++) grid.Rows[r].cellStyles[c] = value;
                grid.Invalidate();
            }
        }
    }

    public class RowColEventArgs : EventArgs
    {
        public int Row { get; private set; }
        public int Col { get; private set; }
        public bool Cancel { get; set; }

        public RowColEventArgs(int row, int col)
        {
            Row = row;
            Col = col;
        }
    }

    public class ValidateEditEventArgs : RowColEventArgs
    {
        public ValidateEditEventArgs(int row, int col) : base(row, col) { }
    }

    public class RangeEventArgs : EventArgs
    {
        public CellRange OldRange { get; private set; }
        public CellRange NewRange { get; private set; }
        public bool Cancel { get; set; }

        public RangeEventArgs(CellRange oldRange, CellRange newRange)
        {
            OldRange = oldRange;
            NewRange = newRange;
        }
    }

    public class OwnerDrawCellEventArgs : EventArgs
    {
        private readonly C1FlexGrid grid;
        internal bool drawn;
        public int Row { get; private set; }
        public int Col { get; private set; }
        public Rectangle Bounds { get; private set; }
        public Graphics Graphics { get; private set; }

        internal OwnerDrawCellEventArgs(C1FlexGrid _grid, Graphics g, int row, int col, Rectangle bounds)
        {
            grid = _grid;
            Graphics = g;
            Row = row;
            Col = col;
            Bounds = bounds;
        }

        /// <summary>Draws the named parts of the cell as the grid would; the grid then leaves the cell to the handler.</summary>
        public void DrawCell(DrawCellFlags flags)
        {
            drawn = true;
            grid.DrawCellParts(Graphics, Row, Col, Bounds, flags);
        }
    }

    public delegate void RowColEventHandler(object sender, RowColEventArgs e);
    public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);
    public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);
}
