// Stand-in for DevExpress (commercial, served by no registry): the drop-down editors and the tree
// list that the expression editor calls, on plain Windows Forms ComboBox, TextBox and TreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Combo
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor
    }

    public enum PopupCloseMode
    {
        Normal,
        Cancel
    }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; }
    }

    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(PopupCloseMode closeMode)
        {
            CloseMode = closeMode;
        }

        public PopupCloseMode CloseMode { get; }
    }

    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public class ComboBoxItemCollection
    {
        private readonly ComboBox _owner;

        internal ComboBoxItemCollection(ComboBox owner)
        {
            _owner = owner;
        }

        public void AddRange(ICollection items)
        {
            _owner.Items.AddRange(items.Cast<object>().ToArray());
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor's settings.</summary>
    public class RepositoryItem : ISupportInitialize
    {
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public bool ValidateOnEnterKey { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        private readonly LookUpEdit _owner;

        internal RepositoryItemLookUpEdit(LookUpEdit owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// ShowHeader and ShowFooter are only stored in this stub, while DevExpress shows or hides
        /// the drop-down's column header and footer by them.
        /// </summary>
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public string ValueMember { get; set; }

        public string DisplayMember
        {
            get { return _owner.DisplayMember; }
            set { _owner.DisplayMember = value; }
        }

        /// <summary>The items listed, any IEnumerable.</summary>
        public object DataSource
        {
            // Gives a new list of the items rather than the object assigned, and assigning null
            // throws in the setter; DevExpress returns the assigned source and takes null.
            get { return _owner.Items.Cast<object>().ToList(); }
            set
            {
                _owner.Items.Clear();
                _owner.Items.AddRange(((IEnumerable)value).Cast<object>().ToArray());
            }
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        internal RepositoryItemComboBox(ComboBoxEdit owner)
        {
            Items = new ComboBoxItemCollection(owner);
        }

        public ComboBoxItemCollection Items { get; }
        public TextEditStyles TextEditStyle { get; set; }
    }

    public class RepositoryItemTreeListLookUpEdit : RepositoryItem
    {
        private readonly TreeListLookUpEdit _owner;
        private TreeList _treeList;

        internal RepositoryItemTreeListLookUpEdit(TreeListLookUpEdit owner)
        {
            _owner = owner;
        }

        /// <summary>The tree shown in the drop-down; a click on a node picks it.</summary>
        public TreeList TreeList
        {
            get { return _treeList; }
            set
            {
                _treeList = value;
                _treeList.NodeMouseClick += (sender, e) => _owner.Pick((TreeListNode)e.Node);
            }
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A drop-down list. A pick raises Closed with CloseMode Normal; a drop-down closed without a
    /// pick raises Closed with CloseMode Cancel.
    /// </summary>
    public class PopupBaseEdit : ComboBox
    {
        private bool _picked;

        public PopupBaseEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public event ClosedEventHandler Closed;

        public void ShowPopup()
        {
            DroppedDown = true;
        }

        protected override void OnDropDown(EventArgs e)
        {
            _picked = false;
            base.OnDropDown(e);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            _picked = true;
            OnClosed(PopupCloseMode.Normal);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            if (!_picked)
            {
                OnClosed(PopupCloseMode.Cancel);
            }
        }

        private void OnClosed(PopupCloseMode closeMode)
        {
            if (Closed != null)
            {
                Closed(this, new ClosedEventArgs(closeMode));
            }
        }
    }

    /// <summary>Lists its DataSource's items; a pick sets EditValue to the item's ValueMember.</summary>
    public class LookUpEdit : PopupBaseEdit
    {
        public LookUpEdit()
        {
            Properties = new RepositoryItemLookUpEdit(this);
        }

        public RepositoryItemLookUpEdit Properties { get; }
        /// <summary>
        /// Setting EditValue from code leaves the selection and the text unchanged in this stub,
        /// while DevExpress shows the row whose value matches.
        /// </summary>
        public object EditValue { get; set; }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            EditValue = FilterItemOnProperty(SelectedItem, Properties.ValueMember);
            base.OnSelectionChangeCommitted(e);
        }
    }

    public class ComboBoxEdit : PopupBaseEdit
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; }
    }

    /// <summary>
    /// Shows its TreeList in a drop-down. A click on a node selects it and raises CloseUp with the
    /// node's values, one per column; the text shown is then the DisplayText of CustomDisplayText.
    /// </summary>
    public class TreeListLookUpEdit : TextBox
    {
        private readonly ToolStripDropDown _popup = new ToolStripDropDown();

        public TreeListLookUpEdit()
        {
            ReadOnly = true;
            Properties = new RepositoryItemTreeListLookUpEdit(this);
        }

        public event CloseUpEventHandler CloseUp;
        public event CustomDisplayTextEventHandler CustomDisplayText;

        public RepositoryItemTreeListLookUpEdit Properties { get; }
        public object EditValue { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            _popup.Items.Clear();
            _popup.Items.Add(new ToolStripControlHost(Properties.TreeList) { AutoSize = false, Size = Properties.TreeList.Size });
            _popup.Show(this, 0, Height);
        }

        internal void Pick(TreeListNode node)
        {
            _popup.Close();
            var treeList = Properties.TreeList;
            treeList.SelectedNode = node;
            // EditValue becomes a list of the node's values, one per column, where DevExpress sets
            // it to the value of the picked node's ValueMember field.
            EditValue = new ArrayList(treeList.Columns.Select((column, i) => node.GetValue(i)).ToList());
            if (CloseUp != null)
            {
                CloseUp(this, new CloseUpEventArgs(EditValue));
            }

            var display = new CustomDisplayTextEventArgs(EditValue) { DisplayText = node.Text };
            if (CustomDisplayText != null)
            {
                CustomDisplayText(this, display);
            }

            Text = display.DisplayText;
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBehavior
    {
        public bool EnableFiltering { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowIndentAsRowStyle { get; set; }
    }

    public class TreeListColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public int VisibleIndex { get; set; }
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            var column = new TreeListColumn();
            Add(column);
            return column;
        }
    }

    /// <summary>A tree of nodes that hold a value per column.</summary>
    public class TreeList : TreeView, ISupportInitialize
    {
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        public List<TreeListNode> Selection
        {
            // Holds just the selected node, or a single null when none is selected; DevExpress
            // gives every selected node, and an empty selection when there is none.
            get { return new List<TreeListNode> { (TreeListNode)SelectedNode }; }
        }

        public void BeginUnboundLoad()
        {
            BeginUpdate();
        }

        public void EndUnboundLoad()
        {
            EndUpdate();
            // Expands every node after the load, which DevExpress does not do on its own.
            ExpandAll();
        }

        public TreeListNode AppendNode(object[] values, TreeListNode parentNode)
        {
            var node = new TreeListNode(values);
            (parentNode == null ? Nodes : parentNode.Nodes).Add(node);
            return node;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode : TreeNode
    {
        private readonly object[] _values;

        /// <summary>
        /// The node's one text is its values joined by " = ", where DevExpress shows each value in
        /// its own column.
        /// </summary>
        public TreeListNode(object[] values)
            : base(string.Join(" = ", values))
        {
            _values = values;
        }

        public TreeListNode ParentNode
        {
            get { return (TreeListNode)Parent; }
        }

        /// <summary>The value in the column, null where the node has none.</summary>
        public object GetValue(int column)
        {
            return column < _values.Length ? _values[column] : null;
        }
    }
}
