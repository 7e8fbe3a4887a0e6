// Stand-in for the Janus WinForms suite (Janus.Windows.GridEX, UI, EditControls, Common), which can't be had here:
// the members 016's addressee status dialog and the shell's grid settings call, over plain WinForms (a DataGridView
// for the grid, a ContextMenuStrip for the context menus). A layout string is this stand-in's own XML form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace Janus.Windows.Common
{
    /// <summary>Shared look of the controls; the stand-in draws them the WinForms way.</summary>
    public class VisualStyleManager : Component
    {
        public VisualStyleManager() { }
        public VisualStyleManager(IContainer container) { container?.Add(this); }
    }
}

namespace Janus.Windows.UI
{
    public enum InheritableBoolean { Default, True, False }

    public enum Appearance { Normal, FlatBorder }
}

namespace Janus.Windows.UI.Dock
{
    public enum PanelDockStyle { Left, Right, Top, Bottom, Fill }

    public class UIPanelInnerContainer : Panel { }

    /// <summary>A docked panel showing its inner container.</summary>
    public class UIPanel : Panel, ISupportInitialize
    {
        private UIPanelInnerContainer _innerContainer;

        public Guid Id { get; set; }
        /// <summary>
        /// BorderPanel and CaptionVisible are only stored: no border or caption bar is drawn here,
        /// whereas Janus draws them for a panel.
        /// </summary>
        public Janus.Windows.UI.InheritableBoolean BorderPanel { get; set; }
        public Janus.Windows.UI.InheritableBoolean CaptionVisible { get; set; }

        public UIPanelInnerContainer InnerContainer
        {
            get { return _innerContainer; }
            set
            {
                _innerContainer = value;
                value.Dock = DockStyle.Fill;
                Controls.Add(value);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Lays the panels in their container: a panel docked Fill fills it.</summary>
    public class UIPanelManager : Component, ISupportInitialize
    {
        private readonly Dictionary<Guid, PanelDockStyle> _dock = new Dictionary<Guid, PanelDockStyle>();

        public UIPanelManager(IContainer container) { container?.Add(this); Panels = new List<UIPanel>(); }

        public ContainerControl ContainerControl { get; set; }
        public List<UIPanel> Panels { get; private set; }
        public Janus.Windows.Common.VisualStyleManager VisualStyleManager { get; set; }

        public void BeginPanelInfo() { }

        /// <summary>
        /// Only the dock style is kept. The size and visibility given here are ignored, whereas
        /// Janus applies them to the panel.
        /// </summary>
        public void AddDockPanelInfo(Guid id, PanelDockStyle dockStyle, Size size, bool visible)
        {
            _dock[id] = dockStyle;
        }

        /// <summary>
        /// Floating panel info is dropped. A panel listed only as floating gets no dock in
        /// EndPanelInfo and stays where it is in its container, whereas Janus shows it in its own
        /// window at the given location and size.
        /// </summary>
        public void AddFloatingPanelInfo(Guid id, Point location, Size size, bool visible) { }

        public void EndPanelInfo()
        {
            foreach (UIPanel panel in Panels)
            {
                PanelDockStyle style;
                if (_dock.TryGetValue(panel.Id, out style))
                {
                    panel.Dock = (DockStyle)Enum.Parse(typeof(DockStyle), style.ToString());
                }
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Janus.Windows.UI.CommandBars
{
    public enum CommandType { Command, Separator }

    public class CommandEventArgs : EventArgs { }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class UICommand
    {
        public UICommand(string key) { Key = key; Enabled = Janus.Windows.UI.InheritableBoolean.True; ImageIndex = -1; }

        public string Key { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public int ImageIndex { get; set; }
        public CommandType CommandType { get; set; }
        public Janus.Windows.UI.InheritableBoolean Enabled { get; set; }
        public Janus.Windows.UI.InheritableBoolean Checked { get; set; }

        public event CommandEventHandler Click;

        /// <summary>Clicks the command, as choosing it in its menu does.</summary>
        public void PerformClick()
        {
            if (Enabled != Janus.Windows.UI.InheritableBoolean.False)
            {
                Click?.Invoke(this, new CommandEventArgs());
            }
        }
    }

    /// <summary>Commands of a manager; a command of a menu with no text takes the text of the manager's command of the same key.</summary>
    public class UICommandManager : Component, ISupportInitialize
    {
        public UICommandManager(IContainer container)
        {
            container?.Add(this);
            Commands = new UICommandCollection();
            ContextMenus = new List<UIContextMenu>();
            EditContextMenu = new UIContextMenu();
        }

        /// <summary>
        /// The rebars are only kept, and no command bar is built from Commands. The commands can be
        /// reached only through a UIContextMenu's Show or through PerformClick, whereas Janus shows
        /// command bars in these rebars.
        /// </summary>
        public UIRebar BottomRebar { get; set; }
        public UIRebar LeftRebar { get; set; }
        public UIRebar RightRebar { get; set; }
        public UIRebar TopRebar { get; set; }
        public UICommandCollection Commands { get; private set; }
        public Control ContainerControl { get; set; }
        public List<UIContextMenu> ContextMenus { get; private set; }
        public UIContextMenu EditContextMenu { get; private set; }
        public Guid Id { get; set; }
        public ImageList ImageList { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UICommandCollection : List<UICommand>
    {
        public UICommand this[string key]
        {
            get { return Find(c => c.Key == key); }
        }
    }

    public class UIRebar : Panel, ISupportInitialize
    {
        public UICommandManager CommandManager { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A context menu of commands, shown at the mouse position over its manager's container.</summary>
    public class UIContextMenu : Component, ISupportInitialize
    {
        public UIContextMenu() { Commands = new UICommandCollection(); }

        public UICommandManager CommandManager { get; set; }
        public UICommandCollection Commands { get; private set; }
        public ImageList ImageList { get; set; }
        public string Key { get; set; }

        public void Show()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (UICommand command in Commands)
            {
                if (command.CommandType == CommandType.Separator)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                UICommand shared = CommandManager == null ? null : CommandManager.Commands[command.Key];
                ToolStripMenuItem item = new ToolStripMenuItem(command.Text ?? (shared == null ? command.Key : shared.Text));
                item.Enabled = command.Enabled != Janus.Windows.UI.InheritableBoolean.False;
                item.Checked = command.Checked == Janus.Windows.UI.InheritableBoolean.True;
                int imageIndex = shared == null ? command.ImageIndex : shared.ImageIndex;
                if (ImageList != null && imageIndex >= 0 && imageIndex < ImageList.Images.Count)
                {
                    item.Image = ImageList.Images[imageIndex];
                }
                UICommand clicked = command;
                item.Click += delegate { clicked.PerformClick(); };
                menu.Items.Add(item);
            }
            Control owner = CommandManager == null ? null : CommandManager.ContainerControl;
            if (owner != null)
            {
                menu.Show(owner, owner.PointToClient(Control.MousePosition));
            }
            else
            {
                menu.Show(Control.MousePosition);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Janus.Windows.EditControls
{
    /// <summary>A push button (it can be a form's accept or cancel button).</summary>
    public class UIButton : Button
    {
        public Janus.Windows.Common.VisualStyleManager VisualStyleManager { get; set; }
        public Janus.Windows.UI.Appearance Appearance { get; set; }
        public bool HighlightActiveButton { get; set; }
    }
}

namespace Janus.Windows.GridEX
{
    public enum InheritableBoolean { Default, True, False }
    public enum SelectionMode { SingleSelection, MultipleSelection }
    public enum ColumnAutoSizeMode { Default, AllCellsAndHeader }
    public enum AlphaMode { Opaque, Matte, MatteAndShader }
    public enum FocusCellDisplayMode { None, Solid }
    public enum ThemedArea { None, All }
    public enum ButtonAppearance { Regular, Flat }
    public enum RowType { Record, GroupHeader }
    public enum GridArea { Nowhere, ColumnHeader, Cell }
    public enum SortOrder { None, Ascending, Descending }
    public enum GridLines { None, Horizontal, Vertical, Both }
    public enum GridLineStyle { Solid, Dotted }
    public enum HideSelection { Highlight, HighlightInactive }
    public enum FilterRowButtonStyle { None, ConditionOperatorDropDown }
    public enum FilterRowUpdateMode { WhenValueChanges, WhenLeavingRow }
    public enum FilterMode { None, Automatic, Advanced }
    public enum GroupChangeAction { AddGroup, RemoveGroup }

    public class GridEXFormatStyle
    {
        public int Alpha { get; set; }
        public AlphaMode BackColorAlphaMode { get; set; }
    }

    public class GridEXEditorsControlStyle
    {
        public ButtonAppearance ButtonAppearance { get; set; }
    }

    /// <summary>
    /// The tables and columns of a grid as text: &lt;GridEXLayout&gt;&lt;RootTable Key=".."&gt;&lt;Column Key=".." Caption=".."
    /// DataMember=".." Visible="True" AllowSort="True" AllowRemove="Default" Width="80"/&gt;...&lt;SortKey Column=".."
    /// Order="Ascending"/&gt;&lt;Group Column=".." Order=".."/&gt;&lt;/RootTable&gt;&lt;/GridEXLayout&gt;
    /// </summary>
    public class GridEXLayout
    {
        public string LayoutString { get; set; }

        public GridEXLayout CloneLayout(bool includeData)
        {
            return new GridEXLayout { LayoutString = LayoutString };
        }
    }

    public class GridEXColumn
    {
        public GridEXColumn(string key) { Key = key; Caption = ""; Visible = true; AllowSort = true; Width = 80; }

        public string Key { get; set; }
        public string Caption { get; set; }
        public string DataMember { get; set; }
        public InheritableBoolean AllowRemove { get; set; }
        public bool AllowSort { get; set; }
        public int Width { get; set; }
        public GridEXTable Table { get; internal set; }

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Table?.Changed(); }
        }

        public GridEXSortKey SortKey
        {
            get { return Table == null ? null : Table.SortKeys.Find(k => k.Column == this); }
        }

        public GridEXGroup Group
        {
            get { return Table == null ? null : Table.Groups.Find(g => g.Column == this); }
        }

        public bool IsSorted { get { return SortKey != null; } }
        public bool IsGrouped { get { return Group != null; } }

        public SortOrder SortOrder
        {
            get
            {
                if (SortKey != null) return SortKey.SortOrder;
                if (Group != null) return Group.SortOrder;
                return SortOrder.None;
            }
        }
    }

    public class GridEXSortKey
    {
        private SortOrder _sortOrder;

        public GridEXSortKey(GridEXColumn column, SortOrder sortOrder) { Column = column; _sortOrder = sortOrder; }

        public GridEXColumn Column { get; private set; }

        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; Column.Table?.Changed(); }
        }
    }

    public class GridEXGroup
    {
        private SortOrder _sortOrder = SortOrder.Ascending;

        public GridEXGroup(GridEXColumn column) { Column = column; }

        public GridEXColumn Column { get; private set; }

        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; Column.Table?.Changed(); }
        }
    }

    public class GridEXColumnCollection : IEnumerable
    {
        private readonly List<GridEXColumn> _columns = new List<GridEXColumn>();
        private readonly GridEXTable _table;

        internal GridEXColumnCollection(GridEXTable table) { _table = table; }

        public int Count { get { return _columns.Count; } }
        public GridEXColumn this[int index] { get { return _columns[index]; } }
        public GridEXColumn this[string key] { get { return _columns.Find(c => c.Key == key); } }

        public GridEXColumn Add(GridEXColumn column)
        {
            column.Table = _table;
            _columns.Add(column);
            _table.Changed();
            return column;
        }

        public IEnumerator GetEnumerator() { return _columns.GetEnumerator(); }
    }

    public class GridEXSortKeyCollection : List<GridEXSortKey>
    {
        private readonly GridEXTable _table;
        internal GridEXSortKeyCollection(GridEXTable table) { _table = table; }

        public new void Add(GridEXSortKey key) { base.Add(key); _table.Changed(); }
        public new void Remove(GridEXSortKey key) { base.Remove(key); _table.Changed(); }
    }

    /// <summary>Groups of a table; adding one asks the grid first (GroupsChanging), which may cancel it.</summary>
    public class GridEXGroupCollection : List<GridEXGroup>
    {
        private readonly GridEXTable _table;
        internal GridEXGroupCollection(GridEXTable table) { _table = table; }

        public new void Add(GridEXGroup group)
        {
            GroupsChangingEventArgs e = new GroupsChangingEventArgs(GroupChangeAction.AddGroup, group);
            _table.Grid?.OnGroupsChanging(e);
            if (!e.Cancel)
            {
                base.Add(group);
                _table.Changed();
            }
        }

        public new void Remove(GridEXGroup group)
        {
            GroupsChangingEventArgs e = new GroupsChangingEventArgs(GroupChangeAction.RemoveGroup, group);
            _table.Grid?.OnGroupsChanging(e);
            if (!e.Cancel)
            {
                base.Remove(group);
                _table.Changed();
            }
        }
    }

    public class GridEXTable
    {
        internal GridEXTable(GridEX grid)
        {
            Grid = grid;
            Columns = new GridEXColumnCollection(this);
            SortKeys = new GridEXSortKeyCollection(this);
            Groups = new GridEXGroupCollection(this);
        }

        internal GridEX Grid { get; set; }
        public string Key { get; set; }
        public GridEXColumnCollection Columns { get; private set; }
        public GridEXSortKeyCollection SortKeys { get; private set; }
        public GridEXGroupCollection Groups { get; private set; }

        internal void Changed() { Grid?.RefreshRows(); }
    }

    public class GridEXCell
    {
        internal GridEXCell(GridEXColumn column, object value) { Column = column; Value = value; ImageIndex = -1; }

        public GridEXColumn Column { get; private set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
    }

    public class GridEXCellCollection : IEnumerable
    {
        private readonly List<GridEXCell> _cells = new List<GridEXCell>();

        internal void Add(GridEXCell cell) { _cells.Add(cell); }
        public GridEXCell this[string key] { get { return _cells.Find(c => c.Column.Key == key); } }
        public IEnumerator GetEnumerator() { return _cells.GetEnumerator(); }
    }

    public class GridEXRow
    {
        internal GridEXRow(object dataRow) { DataRow = dataRow; Cells = new GridEXCellCollection(); RowType = RowType.Record; }

        public RowType RowType { get; private set; }
        public object DataRow { get; private set; }
        public GridEXCellCollection Cells { get; private set; }
    }

    public class RowLoadEventArgs : EventArgs
    {
        public RowLoadEventArgs(GridEXRow row) { Row = row; }
        public GridEXRow Row { get; private set; }
    }

    public delegate void RowLoadEventHandler(object sender, RowLoadEventArgs e);

    public class GroupsChangingEventArgs : CancelEventArgs
    {
        public GroupsChangingEventArgs(GroupChangeAction action, GridEXGroup group) { Action = action; Group = group; }
        public GroupChangeAction Action { get; private set; }
        public GridEXGroup Group { get; private set; }
    }

    public delegate void GroupsChangingEventHandler(object sender, GroupsChangingEventArgs e);

    /// <summary>
    /// A grid bound to a list: its root table's visible columns in order, its rows sorted by the groups then the sort
    /// keys; each row is handed to FormattingRow, and a cell's ImageIndex draws that image of ImageList.
    /// </summary>
    public class GridEX : DataGridView
    {
        private GridEXTable _rootTable;
        private object _dataSource;
        private readonly List<GridEXRow> _rows = new List<GridEXRow>();
        private GridEXLayout _designTimeLayout;
        private int _row = -1;

        public GridEX()
        {
            _rootTable = new GridEXTable(this);
            SelectedFormatStyle = new GridEXFormatStyle();
            EditorsControlStyle = new GridEXEditorsControlStyle();
            FilterMode = FilterMode.Automatic;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
            RowHeadersVisible = false;
            AutoGenerateColumns = false;
            CellPainting += _paintCellImage;
        }

        public Janus.Windows.Common.VisualStyleManager VisualStyleManager { get; set; }
        /// <summary>
        /// This hides DataGridView's own SelectionMode and is only stored, so the grid's selection
        /// behaviour stays DataGridView's. Janus applies single or multiple selection from it.
        /// </summary>
        public new SelectionMode SelectionMode { get; set; }
        /// <summary>
        /// ColumnAutoResize and the settings after it down to FilterMode, except ImageList, are
        /// never read by this grid. It shows no filter row or group-by box and does not fit columns
        /// to its width. It keeps the plain DataGridView grid lines and stays read-only whatever
        /// AllowEdit says. Janus applies each of these settings.
        /// </summary>
        public bool ColumnAutoResize { get; set; }
        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }
        public AlphaMode DefaultBackColorAlphaMode { get; set; }
        public bool DynamicFiltering { get; set; }
        public FocusCellDisplayMode FocusCellDisplayMode { get; set; }
        public ThemedArea ThemedAreas { get; set; }
        public bool EmptyRows { get; set; }
        public GridEXFormatStyle SelectedFormatStyle { get; private set; }
        public GridEXEditorsControlStyle EditorsControlStyle { get; private set; }
        public InheritableBoolean AllowEdit { get; set; }
        public string BuiltInTextsData { get; set; }
        public bool GroupByBoxVisible { get; set; }
        public InheritableBoolean HideColumnsWhenGrouped { get; set; }
        public ImageList ImageList { get; set; }
        public bool Hierarchical { get; set; }
        public GridLines GridLines { get; set; }
        public GridLineStyle GridLineStyle { get; set; }
        public InheritableBoolean AllowRemoveColumns { get; set; }
        public HideSelection HideSelection { get; set; }
        public FilterRowButtonStyle FilterRowButtonStyle { get; set; }
        public FilterRowUpdateMode FilterRowUpdateMode { get; set; }
        public FilterMode FilterMode { get; set; }

        public event GroupsChangingEventHandler GroupsChanging;
        public event RowLoadEventHandler FormattingRow;

        public GridEXTable RootTable { get { return _rootTable; } }
        public GridEXTable CurrentTable { get { return _rootTable; } }

        /// <summary>The layout the grid starts from: setting it replaces the root table by the layout's.</summary>
        public GridEXLayout DesignTimeLayout
        {
            get { return _designTimeLayout; }
            set
            {
                _designTimeLayout = value;
                LoadLayout(value);
            }
        }

        /// <summary>The index of the current row, -1 when there is none.</summary>
        public int Row { get { return _row; } }

        public void MoveFirst()
        {
            _row = _rows.Count > 0 ? 0 : -1;
        }

        public GridEXRow GetRow(int index) { return _rows[index]; }

        /// <summary>
        /// dataMember is ignored and dataSource is used as given, whereas Janus uses dataMember to
        /// pick the list to bind within the source.
        /// </summary>
        public void SetDataBinding(object dataSource, string dataMember)
        {
            _dataSource = dataSource;
            RefreshRows();
            MoveFirst();
        }

        internal void OnGroupsChanging(GroupsChangingEventArgs e)
        {
            GroupsChanging?.Invoke(this, e);
        }

        public new GridArea HitTest(int x, int y)
        {
            HitTestInfo info = base.HitTest(x, y);
            if (info.Type == DataGridViewHitTestType.ColumnHeader)
            {
                return GridArea.ColumnHeader;
            }
            return info.Type == DataGridViewHitTestType.Cell ? GridArea.Cell : GridArea.Nowhere;
        }

        public GridEXColumn ColumnFromPoint(int x, int y)
        {
            HitTestInfo info = base.HitTest(x, y);
            if (info.ColumnIndex < 0)
            {
                return null;
            }
            return _rootTable.Columns[(string)Columns[info.ColumnIndex].Tag];
        }

        /// <summary>Lets the user tick the columns shown.</summary>
        public void ShowFieldChooser(IWin32Window owner, string title, GridEXTable table, bool modal)
        {
            using (Form form = new Form { Text = title, Size = new Size(240, 320), StartPosition = FormStartPosition.CenterParent })
            {
                CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (GridEXColumn column in table.Columns)
                {
                    if (column.Caption.Length > 0)
                    {
                        list.Items.Add(column.Caption, column.Visible);
                    }
                }
                list.ItemCheck += delegate(object sender, ItemCheckEventArgs e)
                {
                    foreach (GridEXColumn column in table.Columns)
                    {
                        if (column.Caption == (string)list.Items[e.Index])
                        {
                            column.Visible = e.NewValue == CheckState.Checked;
                        }
                    }
                };
                form.Controls.Add(list);
                form.ShowDialog(owner);
            }
        }

        /// <summary>The root table as a layout string.</summary>
        public GridEXLayout GetLayout()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("GridEXLayout");
            doc.AppendChild(root);
            XmlElement table = doc.CreateElement("RootTable");
            root.AppendChild(table);
            table.SetAttribute("Key", _rootTable.Key ?? "");
            foreach (GridEXColumn column in _rootTable.Columns)
            {
                XmlElement e = doc.CreateElement("Column");
                e.SetAttribute("Key", column.Key);
                e.SetAttribute("Caption", column.Caption);
                if (column.DataMember != null) e.SetAttribute("DataMember", column.DataMember);
                e.SetAttribute("Visible", column.Visible.ToString());
                e.SetAttribute("AllowSort", column.AllowSort.ToString());
                e.SetAttribute("AllowRemove", column.AllowRemove.ToString());
                e.SetAttribute("Width", column.Width.ToString(CultureInfo.InvariantCulture));
                table.AppendChild(e);
            }
            foreach (GridEXGroup group in _rootTable.Groups)
            {
                XmlElement e = doc.CreateElement("Group");
                e.SetAttribute("Column", group.Column.Key);
                e.SetAttribute("Order", group.SortOrder.ToString());
                table.AppendChild(e);
            }
            foreach (GridEXSortKey key in _rootTable.SortKeys)
            {
                XmlElement e = doc.CreateElement("SortKey");
                e.SetAttribute("Column", key.Column.Key);
                e.SetAttribute("Order", key.SortOrder.ToString());
                table.AppendChild(e);
            }
            return new GridEXLayout { LayoutString = doc.OuterXml };
        }

        /// <summary>Replaces the root table by the layout's (nothing for an empty layout).</summary>
        public void LoadLayout(GridEXLayout layout)
        {
            if (layout == null || string.IsNullOrEmpty(layout.LayoutString))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(layout.LayoutString);
            XmlElement tableElement = (XmlElement)doc.DocumentElement.SelectSingleNode("RootTable");
            GridEXTable table = new GridEXTable(null) { Key = tableElement.GetAttribute("Key") };
            foreach (XmlElement e in tableElement.SelectNodes("Column"))
            {
                GridEXColumn column = table.Columns.Add(new GridEXColumn(e.GetAttribute("Key")));
                column.Caption = e.GetAttribute("Caption");
                column.DataMember = e.HasAttribute("DataMember") ? e.GetAttribute("DataMember") : null;
                column.Visible = !e.HasAttribute("Visible") || bool.Parse(e.GetAttribute("Visible"));
                column.AllowSort = !e.HasAttribute("AllowSort") || bool.Parse(e.GetAttribute("AllowSort"));
                if (e.HasAttribute("AllowRemove"))
                {
                    column.AllowRemove = (InheritableBoolean)Enum.Parse(typeof(InheritableBoolean), e.GetAttribute("AllowRemove"));
                }
                if (e.HasAttribute("Width"))
                {
                    column.Width = int.Parse(e.GetAttribute("Width"), CultureInfo.InvariantCulture);
                }
            }
            foreach (XmlElement e in tableElement.SelectNodes("Group"))
            {
                table.Groups.Add(new GridEXGroup(table.Columns[e.GetAttribute("Column")])
                {
                    SortOrder = (Janus.Windows.GridEX.SortOrder)Enum.Parse(typeof(Janus.Windows.GridEX.SortOrder), e.GetAttribute("Order"))
                });
            }
            foreach (XmlElement e in tableElement.SelectNodes("SortKey"))
            {
                table.SortKeys.Add(new GridEXSortKey(table.Columns[e.GetAttribute("Column")], (Janus.Windows.GridEX.SortOrder)Enum.Parse(typeof(Janus.Windows.GridEX.SortOrder), e.GetAttribute("Order"))));
            }
            table.Grid = this;
            _rootTable = table;
            RefreshRows();
        }

        /// <summary>Rebuilds the shown columns and rows from the root table and the data source.</summary>
        internal void RefreshRows()
        {
            _rows.Clear();
            Rows.Clear();
            Columns.Clear();
            List<GridEXColumn> shown = new List<GridEXColumn>();
            foreach (GridEXColumn column in _rootTable.Columns)
            {
                if (column.Visible)
                {
                    shown.Add(column);
                    int index = Columns.Add(column.Key, column.Caption);
                    Columns[index].Tag = column.Key;
                    Columns[index].Width = column.Width;
                    Columns[index].SortMode = DataGridViewColumnSortMode.Programmatic;
                    Columns[index].HeaderCell.SortGlyphDirection = column.SortOrder == Janus.Windows.GridEX.SortOrder.Ascending ? System.Windows.Forms.SortOrder.Ascending
                        : column.SortOrder == Janus.Windows.GridEX.SortOrder.Descending ? System.Windows.Forms.SortOrder.Descending : System.Windows.Forms.SortOrder.None;
                }
            }
            // Rows come only from a source that is itself IEnumerable. A DataTable, which is only
            // an IListSource, gives no rows here, whereas Janus binds it through the usual
            // WinForms data binding.
            IEnumerable items = _dataSource as IEnumerable;
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                GridEXRow row = new GridEXRow(item);
                foreach (GridEXColumn column in _rootTable.Columns)
                {
                    row.Cells.Add(new GridEXCell(column, GetValue(item, column.DataMember ?? column.Key)));
                }
                _rows.Add(row);
            }
            // Groups only order the rows, ahead of the sort keys. No group header rows are made,
            // so every row's RowType stays Record, and HideColumnsWhenGrouped has no effect. Janus
            // shows a header row above each group.
            List<KeyValuePair<GridEXColumn, Janus.Windows.GridEX.SortOrder>> order = new List<KeyValuePair<GridEXColumn, Janus.Windows.GridEX.SortOrder>>();
            foreach (GridEXGroup group in _rootTable.Groups) order.Add(new KeyValuePair<GridEXColumn, Janus.Windows.GridEX.SortOrder>(group.Column, group.SortOrder));
            foreach (GridEXSortKey key in _rootTable.SortKeys) order.Add(new KeyValuePair<GridEXColumn, Janus.Windows.GridEX.SortOrder>(key.Column, key.SortOrder));
            if (order.Count > 0)
            {
                GridEXRow[] sorted = _rows.ToArray();
                int[] position = new int[sorted.Length];
                for (int i = 0; i < position.Length; i++) position[i] = i;
                Array.Sort(position, delegate(int a, int b)
                {
                    foreach (KeyValuePair<GridEXColumn, Janus.Windows.GridEX.SortOrder> o in order)
                    {
                        int c = Compare(sorted[a].Cells[o.Key.Key].Value, sorted[b].Cells[o.Key.Key].Value);
                        if (c != 0) return o.Value == Janus.Windows.GridEX.SortOrder.Descending ? -c : c;
                    }
                    return a.CompareTo(b);
                });
                _rows.Clear();
                foreach (int i in position) _rows.Add(sorted[i]);
            }
            foreach (GridEXRow row in _rows)
            {
                FormattingRow?.Invoke(this, new RowLoadEventArgs(row));
                object[] values = new object[shown.Count];
                for (int i = 0; i < shown.Count; i++)
                {
                    values[i] = row.Cells[shown[i].Key].Value;
                }
                Rows[Rows.Add(values)].Tag = row;
            }
        }

        private static int Compare(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            IComparable comparable = a as IComparable;
            return comparable != null ? comparable.CompareTo(b) : string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        private static object GetValue(object item, string member)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[member];
            return property == null ? null : property.GetValue(item);
        }

        private void _paintCellImage(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || ImageList == null)
            {
                return;
            }
            GridEXRow row = Rows[e.RowIndex].Tag as GridEXRow;
            GridEXCell cell = row == null ? null : row.Cells[(string)Columns[e.ColumnIndex].Tag];
            if (cell != null && cell.ImageIndex >= 0 && cell.ImageIndex < ImageList.Images.Count)
            {
                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                e.Graphics.DrawImage(ImageList.Images[cell.ImageIndex], e.CellBounds.X + 2, e.CellBounds.Y + 2);
                e.Handled = true;
            }
        }
    }
}
