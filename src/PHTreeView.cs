using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace WindowsFormsApplication13
{
    public partial class PHTreeView : UserControl
    {

        private SelectionModes _selectionMode = SelectionModes.Single;
        /// <summary>
        /// This holds the selection as it stood at the end of the last ForFilterSort pass.
        /// Ctrl-selection uses it to tell which nodes were added and which were dropped.
        /// </summary>
        private List<UltraTreeNode> _selectedNodes_Prev = new List<UltraTreeNode>();


        /// <summary>
        /// This is set by AfterSelect and cleared by the next MouseClick.
        /// </summary>
        private bool _ItemJustSelected = false;
        private Color pTreeColor = Color.White;
        bool _allowingMultiSimilarItem = false;

        bool _forFilterSort = false;

        /// <summary>
        /// Specifies the selection mode of the tree
        /// </summary>

        [Description("Set the selection mode: Single, Multiple")]
        [DefaultValue(SelectionModes.Single)]
        public SelectionModes SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                _selectionMode = value;
                OnSelectionModeChanged();
            }
        }

        public UltraTree TreeView
        {
            get { return ultraTree; }
        }

        [Browsable(false)]
        public Color TreeColor
        {
            get { return pTreeColor; }
            set
            {
                pTreeColor = value;
                // The color is pushed straight to the tree's appearance. The stored field is used
                // only by the getter.
                ultraTree.Appearance.BackColor = pTreeColor;
            }
        }

        [DefaultValue(false)]
        public bool SelectSimilarItem
        {
            get { return _allowingMultiSimilarItem; }
            set { _allowingMultiSimilarItem = value; }
        }

        [DefaultValue(false)]
        public bool ForFilterSort
        {
            get { return _forFilterSort; }
            set { _forFilterSort = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PHTreeView"/> class.
        /// </summary>
        public PHTreeView()
        {
            InitializeComponent();

            // This applies the default Single mode over the SelectionType and SelectionBehavior
            // set by the designer.
            this.OnSelectionModeChanged();
        }

        /// <summary>
        /// Handles the BeforeExpand event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinTree.CancelableNodeEventArgs"/> instance containing the event data.</param>
        private void ultraTree_BeforeExpand(object sender, CancelableNodeEventArgs e)
        {
            if (PHBeforeExpand != null)
                PHBeforeExpand(this, e);
        }

        /// <summary>
        /// Handles the AfterExpand event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinTree.NodeEventArgs"/> instance containing the event data.</param>
        private void ultraTree_AfterExpand(object sender, NodeEventArgs e)
        {
            if (PHAfterExpand != null)
                PHAfterExpand(this, e);
        }

        /// <summary>
        /// Handles the MouseClick event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void ultraTree_MouseClick(object sender, MouseEventArgs e)
        {
            // http://forums.infragistics.com/forums/p/109133/254490.aspx
            if ((SelectionMode == SelectionModes.Multiple) &&
                ((ModifierKeys & Keys.Control) == Keys.Control) && !_ItemJustSelected)
            {
                var uiElement = (sender as UltraTree).UIElement;
                var textElement = uiElement.ElementFromPoint(e.Location) as NodeTextUIElement;

                if (textElement != null)
                {
                    UltraTreeNode node = textElement.GetContext(typeof(UltraTreeNode)) as UltraTreeNode;
                    
                    // The node is assumed to be found whenever a text element is hit. If it is not
                    // found, this line throws.
                    node.Selected = !node.Selected;
                }
            }

            // The flag is always reset, so only the one click that follows a selection change is
            // skipped.
            _ItemJustSelected = false;
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void ultraTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (PHMouseDoubleClick != null)
                PHMouseDoubleClick(sender, e);
        }

        /// <summary>
        /// Handles the KeyDown event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void ultraTree_KeyDown(object sender, KeyEventArgs e)
        {
            // Expand/collapse All on F4 press
            if (e.KeyCode == Keys.F4)
            {
                var expanded = false;
                // Only root nodes are checked. If any root is expanded, F4 collapses everything;
                // otherwise it expands everything.
                foreach (UltraTreeNode node in ultraTree.Nodes)
                {
                    if (node.Expanded)
                    {
                        expanded = true;
                        break;
                    }
                }

                if (expanded)
                {
                    ultraTree.CollapseAll();
                }
                else
                {
                    ultraTree.ExpandAll();
                }
            }
        }

        /// <summary>
        /// Handles the BeforeSelect event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinTree.BeforeSelectEventArgs"/> instance containing the event data.</param>
        private void ultraTree_BeforeSelect(object sender, BeforeSelectEventArgs e)
        {
            if (PHBeforeSelect != null)
                PHBeforeSelect(this, e);
        }
        
        /// <summary>
        /// Handles the AfterSelect event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinTree.SelectEventArgs"/> instance containing the event data.</param>
        private void ultraTree_AfterSelect(object sender, SelectEventArgs e)
        {
            if (ForFilterSort)
            {
                // Unhooking AfterSelect first keeps the Selected changes below from firing this
                // handler again while it is still working. The handler is always hooked back at
                // the end, so an exception thrown in between would leave it unhooked.
                this.ultraTree.AfterSelect -= new AfterNodeSelectEventHandler(this.ultraTree_AfterSelect);
                if ((Control.ModifierKeys & Keys.Control) == 0)
                {
                    // Without Ctrl the new selection replaces the old one, so every newly selected
                    // node takes its whole subtree with it and each of its ancestors is expanded.
                    e.NewSelections.OfType<UltraTreeNode>().ForEach(ns => SelectAllChildNode_ForFilterSort(ns));

                    if (SelectSimilarItem)
                    {
                        ultraTree.SelectedNodes.OfType<UltraTreeNode>().Where(n => !n.HasNodes).ForEach(n => SelectSimilarNode(n));
                    }
                }
                else
                {
                    // With Ctrl, only the difference from the previous pass matters. For example,
                    // if the previous selection is {A, B} and the new one is {B, C}, then C is
                    // newly selected and A was dropped.
                    var selectedNodes = e.NewSelections.OfType<UltraTreeNode>().Except(_selectedNodes_Prev).ToList();
                    var droppedNodes = _selectedNodes_Prev.Except(e.NewSelections.OfType<UltraTreeNode>()).ToList();

                    selectedNodes.ForEach(n => SelectAllChildNode(n));

                    if (SelectSimilarItem)
                    {
                        // Tag matches for dropped leaves are cleared before matches for the
                        // current selection are added back. Because of this order, a tag that is
                        // still shared by a selected leaf stays selected.
                        droppedNodes.Where(n => !n.HasNodes).ForEach(n => UnselectSimilarItems(n));
                        ultraTree.SelectedNodes.OfType<UltraTreeNode>().Where(n => !n.HasNodes).ForEach(n => SelectSimilarNode(n));
                    }
                }

                // This pass runs last. It clears any parent that still has an unselected child, so
                // a parent is never left selected over a partly selected subtree.
                this.UnselectParentNodeIfAllChildNotSelected(this.ultraTree.Nodes);
                // This snapshot is the baseline for the Ctrl difference on the next AfterSelect.
                // It must be taken after all of the selection changes above.
                _selectedNodes_Prev = ultraTree.SelectedNodes.OfType<UltraTreeNode>().ToList();

                this.ultraTree.AfterSelect += new AfterNodeSelectEventHandler(this.ultraTree_AfterSelect);
            }
            else
            {
                if (_selectionMode == SelectionModes.Multiple)
                {
                    // ActiveNode is assumed to be non-null here. It is dereferenced with no check.
                    if (ultraTree.ActiveNode.Selected)
                    {
                        SelectAllChildNode(ultraTree.ActiveNode);
                    }
                    else
                    {
                        // When a node is deselected, each of its ancestors is deselected too,
                        // because a parent must not stay selected once one of its children is not.
                        UnselectAllParentNode(ultraTree.ActiveNode);
                    }

                    this.SelectParentIfAllChildSelected(ultraTree.ActiveNode);
                }
            }

            if (PHAfterSelect != null)
                PHAfterSelect(sender, e);

            // This flag tells the MouseClick that follows not to toggle the node again, since a
            // selection change has already handled that click.
            _ItemJustSelected = true;
        }
        
        /// <summary>
        /// Handles the Leave event of the ultraTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ultraTree_Leave(object sender, EventArgs e)
        {
            if (PHLeave != null)
                PHLeave(sender, e);
        }

        private void ultraTree_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (PHKeyPress != null)
                PHKeyPress(this, e);
        }

        private void ultraTree_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (PHPreviewKeyDown != null)
                PHPreviewKeyDown(this, e);
        }

        /// <summary>
        /// Occurs when [PH key press].
        /// </summary>
        [Category("PrimHeure")]
        public event KeyPressEventHandler PHKeyPress;

        /// <summary>
        /// Occurs when [PH before select].
        /// </summary>
        [Category("PrimHeure")]
        public event BeforeNodeSelectEventHandler PHBeforeSelect;

        /// <summary>
        /// Occurs when [PH after select].
        /// </summary>
        [Category("PrimHeure")]
        public event AfterNodeSelectEventHandler PHAfterSelect;

        /// <summary>
        /// Occurs when [PH leave].
        /// </summary>
        [Category("PrimHeure")]
        public event EventHandler PHLeave;

        /// <summary>
        /// Occurs when [PH mouse double click].
        /// </summary>
        [Category("PrimHeure")]
        public event MouseEventHandler PHMouseDoubleClick;

        /// <summary>
        /// Occurs when [PH after expand].
        /// </summary>
        [Category("PrimHeure")]
        public event EventHandler<NodeEventArgs> PHAfterExpand;

        /// <summary>
        /// Occurs when [PH before expand].
        /// </summary>
        [Category("PrimHeure")]
        public event EventHandler<CancelableNodeEventArgs> PHBeforeExpand;

        /// <summary>
        /// Occurs when [PH preview key down].
        /// </summary>
        [Category("PrimHeure")]
        public event PreviewKeyDownEventHandler PHPreviewKeyDown;

        #region internal Method

        /// <summary>
        /// Method to expand all parent nodes of a particular node. 
        /// </summary>
        /// <param name="node">The node.</param>
        private void ExpandNodeAndParent(UltraTreeNode node)
        {
            node.Expanded = true;
            if (node.Parent != null)
            {
                this.ExpandNodeAndParent(node.Parent);
            }
        }

        /// <summary>
        /// Internal function to select all child nodes of a particular node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void SelectAllChildNode(UltraTreeNode node)
        {
            // first iterate throught all children and do the same and then selecte the parent
            if (node.HasNodes)
            {
                foreach (UltraTreeNode childNode in node.Nodes)
                {
                    this.SelectAllChildNode(childNode);
                }
            }

            // Setting ActiveNode before Selected matters here. Children are handled first
            // (post-order), so the last node made active is the node that was passed in.
            ultraTree.ActiveNode = node;
            node.Selected = true;
        }

        /// <summary>
        /// Method to unselect all parent nodes of a particular node. 
        /// </summary>
        /// <param name="node">The node.</param>
        private void UnselectAllParentNode(UltraTreeNode node)
        {
            if (node.Parent != null)
            {
                this.UnselectAllParentNode(node.Parent);
            }

            // Ancestors are handled first, so the node that was passed in ends up as ActiveNode.
            ultraTree.ActiveNode = node;
            node.Selected = false;
        }

        /// <summary>
        /// Internal function to select a parent node of a particular node if and only if all its child is selected.
        /// </summary>
        /// <param name="node">The node.</param>
        private void SelectParentIfAllChildSelected(UltraTreeNode node)
        {
            UltraTreeNode parent = node.Parent;
            if (parent == null)
                return;

            bool allSelected = true;

            foreach (UltraTreeNode siblingNode in parent.Nodes)
            {
                // This includes the node itself, so the parent is selected only when every child
                // is selected. An unselected parent that has no selected children stays as it is.
                allSelected &= siblingNode.Selected;
            }

            if (allSelected)
            {
                // Only the direct parent is checked. Grandparents are not re-evaluated.
                parent.Selected = true;
            }
        }

        /// <summary>
        /// Internal function to select all child nodes of a particular node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void SelectAllChildNode_ForFilterSort(UltraTreeNode node)
        {
            node.Selected = true;
            this.ExpandNodeAndParent(node);

            foreach (UltraTreeNode childNode in node.Nodes)
            {
                this.SelectAllChildNode_ForFilterSort(childNode);
            }
        }

        /// <summary>
        /// Internal function to unselect every node whose children are not all selected.
        /// </summary>
        /// <param name="nodes">The nodes.</param>
        private void UnselectParentNodeIfAllChildNotSelected(TreeNodesCollection nodes)
        {
            foreach (UltraTreeNode node in nodes)
            {
                // Children are handled before their parent (bottom-up), so a parent is tested
                // against the final state of its children. A leaf passes All() on an empty set, so
                // it keeps its selection.
                this.UnselectParentNodeIfAllChildNotSelected(node.Nodes);

                if (!node.Nodes.OfType<UltraTreeNode>().All(n => n.Selected))
                {
                    node.Selected = false;
                }
            }
        }

        /// <summary>
        /// Internal function to select a nodes which has similar tag with the selected node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void SelectSimilarNode(UltraTreeNode node)
        {
            List<UltraTreeNode> similarNodes = FindSimilarNodes(ultraTree.Nodes, node);
            similarNodes.ForEach(similarNode => {
                similarNode.Selected = true;
                this.ExpandNodeAndParent(similarNode);
            });
        }

        /// <summary>
        /// Internal function to unselect a nodes which has similar tag with the unselected node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void UnselectSimilarItems(UltraTreeNode node)
        {
            List<UltraTreeNode> similarNodes = FindSimilarNodes(ultraTree.Nodes, node);
            similarNodes.ForEach(similarNode => similarNode.Selected = false);
        }

        /// <summary>
        /// Internal Function to find nodes which has similar tag 
        /// </summary>
        /// <param name="nodes">The nodes.</param>
        /// <param name="nodeToCompare">The node to compare.</param>
        /// <returns></returns>
        private List<UltraTreeNode> FindSimilarNodes(TreeNodesCollection nodes, UltraTreeNode nodeToCompare)
        {
            List<UltraTreeNode> nodesFound = new List<UltraTreeNode>();

            foreach (UltraTreeNode node in nodes)
            {
                // Tags are compared by reference (object ==). Boxed values or equal strings held
                // in separate instances do not match. Two null tags do match, which means untagged
                // nodes all count as similar.
                if (node.Tag == nodeToCompare.Tag)
                {
                    nodesFound.Add(node);
                }
                // The search covers the whole tree recursively, and the node being compared is
                // included in the results.
                nodesFound.AddRange(FindSimilarNodes(node.Nodes, nodeToCompare));
            }

            return nodesFound;
        }

        /// <summary>
        /// Internal method to be used when the mode of selection changes.
        /// </summary>
        private void OnSelectionModeChanged()
        {
            switch (_selectionMode)
            {
                case SelectionModes.Single:
                    // Single mode still sets the tree to Extended/MultiSelect. Selection in this
                    // control is always multi-node so that whole subtrees can be selected.
                    ultraTree.Override.SelectionType = SelectType.Extended;
                    ultraTree.SelectionBehavior = SelectionBehavior.MultiSelect;
                    break;

                case SelectionModes.Multiple:
                    // Multiple mode changes only SelectionBehavior. It keeps whatever
                    // SelectionType was set before, so switching from Single to Multiple keeps
                    // Extended.
                    ultraTree.SelectionBehavior = SelectionBehavior.RangeSelect;
                    break;
            }
        }

        #endregion

    }
}
