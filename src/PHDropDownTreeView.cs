/*
 * A user control that pairs an Infragistics combo editor with a tree, shown as the editor's
 * drop-down, and displays the selected tree nodes as comma-joined text. The editor's own list
 * drop-down is cancelled in BeforeDropDown and replaced by opening the editor button whose Control
 * is the tree. Before the tree opens it is widened to fit the longest node path. Selections made
 * by SetValue, by typing a letter or digit, or cleared with Delete are turned into text by
 * UpdateText, which rebuilds the editor's single item from the selected nodes in tree order. Tree
 * and editor events are re-raised through the control's own events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTree;
namespace WindowsFormsApplication13
{
  public class PHDropDownTreeView : UserControl, IProvidesEmbeddableEditor
  {
    /// <summary>
    /// Hands out the inner combo editor's embeddable editor to satisfy IProvidesEmbeddableEditor.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public EmbeddableEditorBase Editor
    {
      get
      {
        return this.ultraComboEditor1.Editor;
      }
    }

    #region Fields
    /// <summary>
    /// Mirrored to the combo editor by ReadOnly, and checked by both drop-down handlers, which
    /// cancel or skip opening the tree while it is true.
    /// </summary>
    private bool _readOnly;

    private ValueList _ds = new ValueList();
    /// <summary>
    /// Cleared and refilled by each UpdateText call; it holds the selected nodes in depth-first
    /// tree order, each at most once, and supplies the displayed text.
    /// </summary>
    private IList<UltraTreeNode> _orderedList = new List<UltraTreeNode>();

    private UltraComboEditor ultraComboEditor1;
    private PHTreeView phTreeView1;
    private System.ComponentModel.IContainer components = null;
    #endregion Fields

    #region Constructors
    public PHDropDownTreeView()
    {
      InitializeComponent();
    }

    #endregion Constructors

    #region Properties
    public UltraComboEditor ComboEditor
    {
      get { return this.ultraComboEditor1; }
    }

    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("Infragistics UltraTree control")]
    public UltraTree TreeView
    {
      get { return this.phTreeView1.TreeView; }
    }

    [System.ComponentModel.DefaultValue(SelectionModes.Single)]
    [System.ComponentModel.Description("Set the selection mode: All, Single, Multiple")]
    public SelectionModes SelectionMode
    {
      get { return this.phTreeView1.SelectionMode; }
      set { this.phTreeView1.SelectionMode = value; }
    }

    [System.ComponentModel.DefaultValue(TreeViewTypeFilter.None)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("")]
    public TreeViewTypeFilter TextFilter { get; set; }

    [System.ComponentModel.Bindable(true)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
    [System.ComponentModel.Browsable(true)]
    public override string Text 
    { 
      // Getter only: returns whatever UpdateText last placed in the combo editor, the comma-joined
      // node texts.
      get { return this.ultraComboEditor1.Text; } 
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Bindable(true)]
    public bool ReadOnly
    {
      get
      {
        return this._readOnly;
      }
      set
      {
        this._readOnly = value;
        this.ultraComboEditor1.ReadOnly = this._readOnly;
      }
    }

    /// <summary>
    /// True maps to RightAlignDropDown False on the first right-side button. OnLoad sets the same
    /// flag from the control's position, so a value set before load is replaced.
    /// </summary>
    public bool AlignLeft
    {
      get { return ((DropDownEditorButton)this.ultraComboEditor1.ButtonsRight[0]).RightAlignDropDown == DefaultableBoolean.False; }
      set
      {
        (this.ultraComboEditor1.ButtonsRight[0] as DropDownEditorButton).RightAlignDropDown =
            value
            ? DefaultableBoolean.False
            : DefaultableBoolean.True;
      }
    }
    

    public bool SelectSimilarItem
    {
      get
      {
        return this.phTreeView1.SelectSimilarItem;
      }
      set
      {
        this.phTreeView1.SelectSimilarItem = value;
      }
    }

    public bool ForFilterSort
    {
      get
      {
        return this.phTreeView1.ForFilterSort;
      }
      set
      {
        this.phTreeView1.ForFilterSort = value;
      }
    }
    #endregion Properties

    #region Events
    [System.ComponentModel.Category("VelneDor")]
    public event EditorButtonEventHandler PHAfterEditorButtonCloseUp;

    [System.ComponentModel.Category("VelneDor")]
    public event BeforeEditorButtonDropDownEventHandler PHBeforeEditorButtonDropDown;

    [System.ComponentModel.Category("VelneDor")]
    public event EventHandler<CancelableNodeEventArgs> PHBeforeExpand;

    [System.ComponentModel.Category("VelneDor")]
    public event BeforeNodeSelectEventHandler PHBeforeSelect;

    [System.ComponentModel.Category("VelneDor")]
    public event AfterNodeSelectEventHandler PHAfterSelect;

    [System.ComponentModel.Category("VelneDor")]
    public event EventHandler ValueChanged;
    #endregion Events

    #region Public methods
    /// <summary>
    /// Other nodes that are already selected are not cleared here before the new node is selected.
    /// </summary>
    public void SetValue(string nodeKey)
    {
      var node = this.phTreeView1.TreeView.GetNodeByKey(nodeKey);
      this.phTreeView1.TreeView.ActiveNode = node;
      // When nodeKey does not exist, GetNodeByKey returns no node and nothing more is selected.
      if (node != null)
      {
        node.Selected = true;
      }
      this.UpdateText();
    }

    /// <summary>
    /// UpdateText, finding no selected nodes, clears the editor's items and raises ValueChanged
    /// directly.
    /// </summary>
    public void ClearSelection()
    {
      this.TreeView.SelectedNodes.Clear();
      this.UpdateText();
    }
    #endregion Public methods

    #region Protected methods
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Caps the tree's width at 40% of the parent form's client width, but never below its
      // current width: a 1000-pixel form and a 154-wide tree give a cap of 400. The drop-down is
      // then left-aligned only when Left minus the tree width is negative.
      this.phTreeView1.MaximumSize = new Size(this.GetMaximumWidth(), int.MaxValue);
      (this.ultraComboEditor1.ButtonsRight[0] as DropDownEditorButton).RightAlignDropDown = this.Left - this.phTreeView1.Width < 0 ? DefaultableBoolean.False : DefaultableBoolean.True;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Protected methods

    #region Private methods
    /// <summary>
    /// Without a parent form, the cap is simply the tree's current width.
    /// </summary>
    private int GetMaximumWidth()
    {
      if (this.ParentForm != null)
      {
        return (int)(this.ParentForm.ClientSize.Width * 0.4f) < this.phTreeView1.Width ? this.phTreeView1.Width : (int)(this.ParentForm.ClientSize.Width * 0.4f);
      }
      else
      {
        return this.phTreeView1.Width;
      }
    }

    /// <summary>
    /// Starts from the control's width and measures each node's path text in the tree's font. A
    /// text wider than the running width sets it to that width plus 20: a 154-wide control with
    /// texts of 120 and 190 gives 210.
    /// </summary>
    private int GetRequiredWidth()
    {
      SizeF size = this.Size;
      var texts = new List<string>();
      foreach (UltraTreeNode node in this.TreeView.Nodes)
      {
        this.GetNodeTexts(node, "", texts);
      }

      foreach (string item in texts)
      {
        using (var grfx = this.CreateGraphics())
        {
          SizeF s = grfx.MeasureString(item, this.TreeView.Font);
          size.Width = s.Width > size.Width ? s.Width + 20 : size.Width;
        }
      }

      return (int)size.Width;
    }

    /// <summary>
    /// Sizes the tree to at least the control's width, then cancels when read-only; otherwise it
    /// passes e on, so subscribers to PHBeforeEditorButtonDropDown can still set Cancel.
    /// </summary>
    private void ultraComboEditor1_BeforeEditorButtonDropDown(object sender, BeforeEditorButtonDropDownEventArgs e)
    {
      int reqWidth = this.GetRequiredWidth();
      this.phTreeView1.Width = this.Width > reqWidth ? this.Width : reqWidth;
      if (this._readOnly)
      {
        e.Cancel = true;
      }
      else
      {
        if (this.PHBeforeEditorButtonDropDown != null)
        {
          this.PHBeforeEditorButtonDropDown(this, e);
        }
      }
    }

    /// <summary>
    /// The text is refreshed from the tree only when nobody handles PHAfterEditorButtonCloseUp.
    /// With a subscriber, the editor keeps its previous text until SetValue or ClearSelection runs.
    /// </summary>
    private void ultraComboEditor1_AfterEditorButtonCloseUp(object sender, EditorButtonEventArgs e)
    {
      if (this.PHAfterEditorButtonCloseUp != null)
      {
        this.PHAfterEditorButtonCloseUp(this, e);
      }
      else
      {
        this.UpdateText();
      }
    }

    /// <summary>
    /// Always cancels the editor's value-list drop-down and, unless read-only, opens the tree
    /// button in its place.
    /// </summary>
    private void ultraComboEditor1_BeforeDropDown(object sender, System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = true;
      if (!this._readOnly)
      {
        this.DropDown();
      }
    }

    /// <summary>
    /// Every key press is marked handled, so typed characters never enter the editor. A letter or
    /// digit typed while the tree is closed opens it and selects the first node whose text starts
    /// with that character.
    /// </summary>
    private void ultraComboEditor1_KeyPress(object sender, KeyPressEventArgs e)
    {
      e.Handled = true;
      if (char.IsLetterOrDigit(e.KeyChar))
      {
        var button = this.ultraComboEditor1.ButtonsRight[0] as DropDownEditorButton;
        if (button != null && button.IsDroppedDown)
        {
          e.Handled = true;
        }
        else
        {
          this.DropDown();
          this.SelectFirstItemInTree(this.phTreeView1.TreeView.Nodes, e.KeyChar.ToString());
        }
      }
    }

    /// <summary>
    /// Opens the tree only when it is not already open, so a second call while it is open does
    /// nothing.
    /// </summary>
    private void DropDown()
    {
      var button = this.ultraComboEditor1.ButtonsRight[0] as DropDownEditorButton;
      if (button != null && !button.IsDroppedDown)
      {
        button.DropDown();
      }
    }

    /// <summary>
    /// Tab inside the open tree closes it and moves focus to the next tab stop within the parent,
    /// wrapping to the first at the end.
    /// </summary>
    private void phTreeView1_PHPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      if (e.KeyCode == Keys.Tab)
      {
        var button = this.ultraComboEditor1.ButtonsRight[0] as DropDownEditorButton;
        button.CloseUp();
        this.Parent.SelectNextControl(this, true, true, false, true);

      }
    }

    /// <summary>
    /// Keeps the editor and the tree as wide as the control; the button drop-down handler may widen
    /// the tree again before it opens.
    /// </summary>
    private void PHDropDownTreeView_Resize(object sender, EventArgs e)
    {
      this.phTreeView1.Width = this.Width;
      this.ultraComboEditor1.Width = this.Width;
    }

    /// <summary>
    /// Delete clears the whole selection and, through UpdateText, the displayed text.
    /// </summary>
    private void ultraComboEditor1_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
      {
        this.ClearSelection();
        e.Handled = true;
      }
    }

    private void phTreeView1_PHBeforeExpand(object sender, CancelableNodeEventArgs e)
    {
      if (this.PHBeforeExpand != null)
      {
        this.PHBeforeExpand(this, e);
      }
    }

    /// <summary>
    /// Appends the node's text without its first character to its parent's path; texts of one
    /// character or fewer are kept whole. A parent "xAB" with a child "yC" gives "AB" and "ABC".
    /// These strings only feed width measuring.
    /// </summary>
    private void GetNodeTexts(UltraTreeNode node, string parentText, List<string> texts)
    {
      string fulltext = parentText + (node.Text.Length > 1 ? node.Text.Substring(1) : node.Text);
      texts.Add(fulltext);
      foreach (UltraTreeNode subNode in node.Nodes)
      {
        this.GetNodeTexts(subNode, fulltext, texts);
      }
    }

    /// <summary>
    /// Clears the selection before searching, so if no node starts with the typed character,
    /// nothing stays selected.
    /// </summary>
    private void phTreeView1_PHKeyPress(object sender, KeyPressEventArgs e)
    {
      if (char.IsLetterOrDigit(e.KeyChar))
      {
        this.phTreeView1.TreeView.SelectedNodes.Clear();
        this.SelectFirstItemInTree(this.phTreeView1.TreeView.Nodes, e.KeyChar.ToString());
        e.Handled = true;
      }
    }

    /// <summary>
    /// Unlike the other forwarders, this passes on the tree's sender rather than this control.
    /// </summary>
    private void phTreeView1_PHBeforeSelect(object sender, BeforeSelectEventArgs e)
    {
      if (this.PHBeforeSelect != null)
      {
        this.PHBeforeSelect(sender, e);
      }
    }

    private void phTreeView1_PHAfterSelect(object sender, SelectEventArgs e)
    {
      if (this.PHAfterSelect != null)
      {
        this.PHAfterSelect(this, e);
      }
    }

    /// <summary>
    /// Raised both for the editor's own value changes and from UpdateText when the selection is
    /// empty; the sender is passed through unchanged.
    /// </summary>
    private void ultraComboEditor1_ValueChanged(object sender, EventArgs e)
    {
      if (this.ValueChanged != null)
      {
        this.ValueChanged(sender, e);
      }
    }

    /// <summary>
    /// Adds the node and then every descendant, depth-first, to the _ds value list; each recursive
    /// call also re-measures and widens the tree.
    /// </summary>
    private void LoadNodes(UltraTreeNode node)
    {
      this._ds.ValueListItems.Add(node);

      if (node.HasNodes)
      {
        foreach (UltraTreeNode subNode in node.Nodes)
        {
          this.LoadNodes(subNode);
        }
      }
      int reqWidth = this.GetRequiredWidth();
      this.phTreeView1.Width = this.Width > reqWidth ? this.Width : reqWidth;
    }
    /// <summary>
    /// Select the item in the treeView that starts with the text
    /// </summary>
    private bool SelectFirstItemInTree(TreeNodesCollection nodes, string searchValue)
    {
      foreach (UltraTreeNode node in nodes)
      {
        // Both sides go through RemoveDiacritics and ToLower, so case and accents are ignored; a
        // match replaces any earlier selection.
        if (node.Text.RemoveDiacritics().ToLower().StartsWith(searchValue.RemoveDiacritics().ToLower()))
        {
          this.phTreeView1.TreeView.SelectedNodes.Clear();
          this.phTreeView1.TreeView.ActiveNode = node;
          node.Selected = true;
          // The first match ends the whole search, so no later node replaces it.
          return true;

        }
        // Searches depth-first, so a child of an earlier sibling is matched before a later
        // sibling.
        if (this.SelectFirstItemInTree(node.Nodes, searchValue))
        {
          return true;
        }

      }
      return false;
    }

    /// <summary>
    /// Clears the editor's items, collects the selected nodes through AddNodeToList, and makes
    /// their ", "-joined texts the editor's only, selected item. With SelectSimilarItem on,
    /// repeated texts appear once: selected "A", "B", "A" show "A, B" rather than "A, B, A".
    /// </summary>
    private void UpdateText()
    {
      this.ultraComboEditor1.Items.Clear();
      this._orderedList.Clear();
      if (this.phTreeView1.TreeView.SelectedNodes.Count > 0)
      {
        string items = string.Empty;
        foreach (UltraTreeNode treeNode in this.phTreeView1.TreeView.Nodes)
        {
          this.AddNodeToList(treeNode);
          
        }

        if (this.phTreeView1.SelectSimilarItem)
        {
          items = string.Join(", ", this._orderedList.Select(n => n.Text).Distinct().ToArray());
        }
        else
        {
          items = string.Join(", ", this._orderedList.Select(n => n.Text).ToArray());
        }

        this.ultraComboEditor1.Items.Add(items);
        this.ultraComboEditor1.SelectedItem = ultraComboEditor1.Items[0];

      }
      else
      {
        // With no selection the editor is left without items, and ValueChanged is raised here so
        // subscribers learn that the selection was emptied.
        this.ultraComboEditor1_ValueChanged(this, new EventArgs());
      }
    }

    /// <summary>
    /// Visits every child whether or not its parent is selected, so the list follows tree order,
    /// not the order of selection. The Contains check keeps a node from being added twice.
    /// </summary>
    private void AddNodeToList(UltraTreeNode node)
    {
      if (node.Selected && !this._orderedList.Contains(node))
      {
        // Use Filter
        if (this.TextFilter == TreeViewTypeFilter.None)
        {
          this._orderedList.Add(node);
        }
        else
        {
          if (node.Key.Contains(FormUtility.TREE_NODE_ORGANISATION))
          {
            this._orderedList.Add(node);
          }
        }
      }

      foreach (UltraTreeNode subnode in node.Nodes)
      {
        this.AddNodeToList(subnode);
      }
    }
    #endregion Private methods

    #region Component Designer generated code
    /// <summary>
    /// The tree starts hidden and is the Control of the editor's only right-side button, which is
    /// why the rest of the control treats ButtonsRight[0] as that drop-down button.
    /// </summary>
    private void InitializeComponent()
    {
      DropDownEditorButton dropDownEditorButton1 = new DropDownEditorButton();
      this.phTreeView1 = new PHTreeView();
      this.ultraComboEditor1 = new UltraComboEditor();
      ((System.ComponentModel.ISupportInitialize)(this.ultraComboEditor1)).BeginInit();
      this.SuspendLayout();
      // 
      // phTreeView1
      // 
      this.phTreeView1.AutoScroll = true;
      this.phTreeView1.Dock = DockStyle.Fill;
      this.phTreeView1.Location = new Point(0, 21);
      this.phTreeView1.Name = "phTreeView1";
      this.phTreeView1.Size = new Size(154, 171);
      this.phTreeView1.TabIndex = 7;
      this.phTreeView1.Visible = false;
      this.phTreeView1.PHKeyPress += new KeyPressEventHandler(this.phTreeView1_PHKeyPress);
      this.phTreeView1.PHBeforeSelect += new BeforeNodeSelectEventHandler(this.phTreeView1_PHBeforeSelect);
      this.phTreeView1.PHAfterSelect += new AfterNodeSelectEventHandler(this.phTreeView1_PHAfterSelect);
      this.phTreeView1.PHBeforeExpand += new EventHandler<CancelableNodeEventArgs>(this.phTreeView1_PHBeforeExpand);
      this.phTreeView1.PHPreviewKeyDown += new PreviewKeyDownEventHandler(this.phTreeView1_PHPreviewKeyDown);
      // 
      // ultraComboEditor1
      // 
      this.ultraComboEditor1.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
      dropDownEditorButton1.Control = this.phTreeView1;
      dropDownEditorButton1.PreferredDropDownSize = new Size(0, 0);
      this.ultraComboEditor1.ButtonsRight.Add(dropDownEditorButton1);
      this.ultraComboEditor1.Dock = DockStyle.Top;
      this.ultraComboEditor1.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
      this.ultraComboEditor1.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
      this.ultraComboEditor1.Location = new Point(0, 0);
      this.ultraComboEditor1.Name = "ultraComboEditor1";
      this.ultraComboEditor1.Size = new Size(154, 21);
      this.ultraComboEditor1.TabIndex = 5;
      this.ultraComboEditor1.BeforeDropDown += new System.ComponentModel.CancelEventHandler(this.ultraComboEditor1_BeforeDropDown);
      this.ultraComboEditor1.ValueChanged += new EventHandler(this.ultraComboEditor1_ValueChanged);
      this.ultraComboEditor1.AfterEditorButtonCloseUp += new EditorButtonEventHandler(this.ultraComboEditor1_AfterEditorButtonCloseUp);
      this.ultraComboEditor1.BeforeEditorButtonDropDown += new BeforeEditorButtonDropDownEventHandler(this.ultraComboEditor1_BeforeEditorButtonDropDown);
      this.ultraComboEditor1.KeyDown += new KeyEventHandler(this.ultraComboEditor1_KeyDown);
      this.ultraComboEditor1.KeyPress += new KeyPressEventHandler(this.ultraComboEditor1_KeyPress);
      // 
      // PHDropDownTreeView
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.phTreeView1);
      this.Controls.Add(this.ultraComboEditor1);
      this.Name = "PHDropDownTreeView";
      this.Size = new Size(154, 192);
      this.Resize += new EventHandler(this.PHDropDownTreeView_Resize);
      ((System.ComponentModel.ISupportInitialize)(this.ultraComboEditor1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion Component Designer generated code
  }
}
