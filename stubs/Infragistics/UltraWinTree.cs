// Stand-in for the Infragistics controls (see README.md): the tree of Infragistics.Win.UltraWinTree
// that src/ uses, written from its callers on top of System.Windows.Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public enum SelectType { Single, Extended }

    public enum SelectionBehavior { MultiSelect, RangeSelect }

    public enum CellClickAction { SelectNodeOnly }

    public enum SortType { None }

    /// <summary>
    /// Of these settings, this stub reads only SelectionType: the copy, cut, delete and paste
    /// permissions, LabelEdit, CellClickAction and Sort are kept but have no effect, whereas
    /// UltraTree applies them to clipboard actions, label editing and sorting.
    /// </summary>
    public class Override
    {
        public SelectType SelectionType { get; set; }
        public DefaultableBoolean AllowCopy { get; set; }
        public DefaultableBoolean AllowCut { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowPaste { get; set; }
        public DefaultableBoolean LabelEdit { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public SortType Sort { get; set; }
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        public UltraTreeNode TreeNode { get; private set; }
    }

    public class CancelableNodeEventArgs : CancelEventArgs
    {
        public CancelableNodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        public UltraTreeNode TreeNode { get; private set; }
    }

    public class BeforeSelectEventArgs : CancelEventArgs
    {
        public BeforeSelectEventArgs(SelectedNodesCollection newSelections)
        {
            NewSelections = newSelections;
        }

        public SelectedNodesCollection NewSelections { get; private set; }
    }

    public class SelectEventArgs : EventArgs
    {
        public SelectEventArgs(SelectedNodesCollection newSelections)
        {
            NewSelections = newSelections;
        }

        public SelectedNodesCollection NewSelections { get; private set; }
    }

    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

    public delegate void BeforeNodeSelectEventHandler(object sender, BeforeSelectEventArgs e);

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly List<UltraTreeNode> nodes = new List<UltraTreeNode>();
        private readonly UltraTree tree;
        private readonly UltraTreeNode parent;

        internal TreeNodesCollection(UltraTree tree, UltraTreeNode parent)
        {
            this.tree = tree;
            this.parent = parent;
        }

        internal int Count
        {
            get { return nodes.Count; }
        }

        public void Add(UltraTreeNode node)
        {
            node.Attach(tree, parent);
            nodes.Add(node);
            if (node.Tree != null)
                node.Tree.Invalidate();
        }

        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SelectedNodesCollection : IEnumerable<UltraTreeNode>
    {
        internal readonly List<UltraTreeNode> List;
        private readonly UltraTree tree;

        internal SelectedNodesCollection(IEnumerable<UltraTreeNode> nodes, UltraTree tree)
        {
            List = new List<UltraTreeNode>(nodes);
            this.tree = tree;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public UltraTreeNode this[int index]
        {
            get { return List[index]; }
        }

        /// <summary>
        /// Empties the selection without raising any event.
        /// </summary>
        public void Clear()
        {
            List.Clear();
            if (tree != null)
                tree.Invalidate();
        }

        /// <summary>
        /// Enumerates the selection as it stood, so callers may change it meanwhile.
        /// </summary>
        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            return ((IEnumerable<UltraTreeNode>)List.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UltraTreeNode
    {
        private UltraTree rootTree;
        private bool expanded;

        public UltraTreeNode()
        {
            Key = string.Empty;
            Text = string.Empty;
            Nodes = new TreeNodesCollection(null, this);
        }

        public string Key { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public TreeNodesCollection Nodes { get; private set; }
        public UltraTreeNode Parent { get; private set; }

        public bool HasNodes
        {
            get { return Nodes.Count > 0; }
        }

        internal UltraTree Tree
        {
            get { return Parent != null ? Parent.Tree : rootTree; }
        }

        internal int Depth
        {
            get { return Parent != null ? Parent.Depth + 1 : 0; }
        }

        public bool Selected
        {
            get { return Tree != null && Tree.SelectedNodes.List.Contains(this); }
            set
            {
                if (Tree != null)
                    Tree.ChangeSelection(this, value, false);
            }
        }

        /// <summary>
        /// Expanding raises BeforeExpand, which may cancel it, then AfterExpand; collapsing raises nothing.
        /// </summary>
        public bool Expanded
        {
            get { return expanded; }
            // This stub has no BeforeCollapse or AfterCollapse event, unlike UltraTree, which
            // raises both around a collapse.
            set
            {
                if (value == expanded)
                    return;
                UltraTree tree = Tree;
                if (value && tree != null)
                {
                    CancelableNodeEventArgs e = new CancelableNodeEventArgs(this);
                    tree.OnBeforeExpand(e);
                    if (e.Cancel)
                        return;
                }
                expanded = value;
                if (tree != null)
                {
                    tree.Invalidate();
                    if (value)
                        tree.OnAfterExpand(new NodeEventArgs(this));
                }
            }
        }

        internal void Attach(UltraTree tree, UltraTreeNode parent)
        {
            rootTree = tree;
            Parent = parent;
        }
    }

    /// <summary>
    /// What UIElement.ElementFromPoint returns over a node's text; its context is that node.
    /// </summary>
    public class NodeTextUIElement : UIElement
    {
        internal NodeTextUIElement(UltraTreeNode node) : base(node)
        {
        }
    }

    internal class TreeUIElement : UIElement
    {
        private readonly UltraTree tree;

        internal TreeUIElement(UltraTree tree) : base(tree)
        {
            this.tree = tree;
        }

        public override UIElement ElementFromPoint(Point point)
        {
            UltraTreeNode node = tree.NodeAt(point);
            if (node != null && tree.TextBounds(node, point.Y / tree.RowHeight).Contains(point))
                return new NodeTextUIElement(node);
            return this;
        }
    }

    /// <summary>
    /// A tree that paints its visible nodes one row each and keeps its own selection.
    /// </summary>
    public class UltraTree : Control, ISupportInitialize
    {
        private const int Indent = 16;
        private readonly TreeNodesCollection nodes;
        private readonly SelectedNodesCollection selectedNodes;
        private readonly Appearance appearance = new Appearance();
        private UltraTreeNode activeNode;

        public UltraTree()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = true;
            nodes = new TreeNodesCollection(this, null);
            selectedNodes = new SelectedNodesCollection(new UltraTreeNode[0], this);
            appearance.Changed += delegate { Invalidate(); };
            Override = new Override();
            UIElement = new TreeUIElement(this);
        }

        public event BeforeNodeSelectEventHandler BeforeSelect;
        public event AfterNodeSelectEventHandler AfterSelect;
        public event BeforeNodeChangedEventHandler BeforeExpand;
        public event AfterNodeChangedEventHandler AfterExpand;

        public TreeNodesCollection Nodes
        {
            get { return nodes; }
        }

        public SelectedNodesCollection SelectedNodes
        {
            get { return selectedNodes; }
        }

        /// <summary>
        /// The node marked as current; setting it changes no selection.
        /// </summary>
        public UltraTreeNode ActiveNode
        {
            get { return activeNode; }
            // The active node changes here with no BeforeActivate or AfterActivate event, which
            // UltraTree raises when its active node changes.
            set
            {
                activeNode = value;
                Invalidate();
            }
        }

        public Override Override { get; set; }

        public Appearance Appearance
        {
            get { return appearance; }
        }

        public UIElement UIElement { get; private set; }
        public SelectionBehavior SelectionBehavior { get; set; }
        /// <summary>
        /// FullRowSelect, HideSelection and IncludeCollapsedDescendantsOnRangeSelection are stored
        /// but never read here, so the highlight covers only the text and stays when the tree loses
        /// focus, unlike UltraTree, where HideSelection hides the selection while the control is
        /// unfocused.
        /// </summary>
        public bool FullRowSelect { get; set; }
        public bool HideSelection { get; set; }
        public DefaultableBoolean IncludeCollapsedDescendantsOnRangeSelection { get; set; }

        internal int RowHeight
        {
            get { return Font.Height + 4; }
        }

        public UltraTreeNode GetNodeByKey(string key)
        {
            return AllNodes(nodes).FirstOrDefault(n => n.Key == key);
        }

        public void ExpandAll()
        {
            foreach (UltraTreeNode node in AllNodes(nodes).ToList())
                node.Expanded = true;
        }

        public void CollapseAll()
        {
            foreach (UltraTreeNode node in AllNodes(nodes).ToList())
                node.Expanded = false;
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        internal void OnBeforeExpand(CancelableNodeEventArgs e)
        {
            if (BeforeExpand != null)
                BeforeExpand(this, e);
        }

        internal void OnAfterExpand(NodeEventArgs e)
        {
            if (AfterExpand != null)
                AfterExpand(this, e);
        }

        /// <summary>
        /// Every selection change goes through here: BeforeSelect sees the whole selection as it
        /// would be and may cancel; else the change is made and AfterSelect sees the new one.
        /// </summary>
        internal void ChangeSelection(UltraTreeNode node, bool select, bool only)
        {
            List<UltraTreeNode> after = new List<UltraTreeNode>(selectedNodes.List);
            if (!select)
            {
                after.Remove(node);
            }
            else
            {
                if (only || Override.SelectionType == SelectType.Single)
                    after.Clear();
                if (!after.Contains(node))
                    after.Add(node);
            }
            if (after.SequenceEqual(selectedNodes.List))
                return;

            BeforeSelectEventArgs before = new BeforeSelectEventArgs(new SelectedNodesCollection(after, null));
            if (BeforeSelect != null)
                BeforeSelect(this, before);
            if (before.Cancel)
                return;

            selectedNodes.List.Clear();
            selectedNodes.List.AddRange(after);
            Invalidate();
            if (AfterSelect != null)
                AfterSelect(this, new SelectEventArgs(new SelectedNodesCollection(after, null)));
        }

        internal UltraTreeNode NodeAt(Point point)
        {
            List<UltraTreeNode> rows = VisibleNodes(nodes).ToList();
            int row = point.Y / RowHeight;
            return point.Y >= 0 && row < rows.Count ? rows[row] : null;
        }

        internal Rectangle TextBounds(UltraTreeNode node, int row)
        {
            Size text = TextRenderer.MeasureText(node.Text, Font);
            return new Rectangle(node.Depth * Indent + Indent + 2, row * RowHeight, text.Width, RowHeight);
        }

        private Rectangle BoxBounds(UltraTreeNode node, int row)
        {
            return new Rectangle(node.Depth * Indent + 4, row * RowHeight + (RowHeight - 9) / 2, 8, 8);
        }

        /// <summary>
        /// A click on the +/- box toggles the node; a click on its row makes it active and, with no
        /// modifier, the whole selection, or with Ctrl under MultiSelect toggles it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only mouse clicks are handled: arrow keys move neither the active node nor the
            // selection in this stub, unlike UltraTree, which navigates nodes from the keyboard.
            Focus();
            base.OnMouseDown(e);
            UltraTreeNode node = NodeAt(e.Location);
            if (node == null || e.Button != MouseButtons.Left)
                return;
            Rectangle box = BoxBounds(node, e.Y / RowHeight);
            box.Inflate(2, 2);
            if (node.HasNodes && box.Contains(e.Location))
            {
                node.Expanded = !node.Expanded;
                return;
            }

            ActiveNode = node;
            if ((ModifierKeys & Keys.Control) == 0)
                ChangeSelection(node, true, true);
            else if (SelectionBehavior == SelectionBehavior.MultiSelect)
                ChangeSelection(node, !node.Selected, false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Rows past the bottom edge are drawn out of view with no scroll bar to reach them,
            // unlike UltraTree, which scrolls its nodes.
            Graphics g = e.Graphics;
            g.Clear(appearance.BackColor.IsEmpty ? SystemColors.Window : appearance.BackColor);
            int row = 0;
            foreach (UltraTreeNode node in VisibleNodes(nodes))
            {
                if (node.HasNodes)
                {
                    Rectangle box = BoxBounds(node, row);
                    int middle = box.Top + box.Height / 2;
                    g.DrawRectangle(SystemPens.ControlDark, box);
                    g.DrawLine(SystemPens.ControlText, box.Left + 2, middle, box.Right - 2, middle);
                    if (!node.Expanded)
                        g.DrawLine(SystemPens.ControlText, box.Left + box.Width / 2, box.Top + 2, box.Left + box.Width / 2, box.Bottom - 2);
                }

                Rectangle text = TextBounds(node, row++);
                if (node.Selected)
                    g.FillRectangle(SystemBrushes.Highlight, text);
                TextRenderer.DrawText(g, node.Text, Font, text, node.Selected ? SystemColors.HighlightText : ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                if (node == activeNode)
                    ControlPaint.DrawFocusRectangle(g, text);
            }
        }

        private static IEnumerable<UltraTreeNode> AllNodes(IEnumerable<UltraTreeNode> level)
        {
            return level.SelectMany(n => new[] { n }.Concat(AllNodes(n.Nodes)));
        }

        private static IEnumerable<UltraTreeNode> VisibleNodes(IEnumerable<UltraTreeNode> level)
        {
            return level.SelectMany(n => new[] { n }.Concat(n.Expanded ? VisibleNodes(n.Nodes) : new UltraTreeNode[0]));
        }
    }
}
