/*
 * Builds a form with a grid of data sources whose Tester column is edited through a drop-down tree
 * of testers. Form1_Load creates a four-tester hierarchy, binds two data sources to the grid,
 * fills the tree and makes the drop-down the Tester column's editor. Before the drop-down opens,
 * the tree is reset and the active row's tester is preselected. While selecting, nodes whose key
 * lacks the organisation prefix are refused. On close-up, the first selected node's Tag is written
 * back to the active row's Tester cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WindowsFormsApplication13
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }

    /// <summary>
    /// A tester with a null Parent is a root; Parent links give the hierarchy that the tree shows.
    /// </summary>
    public class Tester
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Tester Parent { get; set; }

        /// <summary>
        /// The grid shows a tester by this name; the drop-down's node keys use the Id instead.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
    public class Form1 : Form
    {
        private void InitializeComponent()
        {
            this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.phDropDownTreeView1 = new WindowsFormsApplication13.PHDropDownTreeView();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGrid1.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsVista;
            this.ultraGrid1.Location = new System.Drawing.Point(12, 12);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(550, 141);
            this.ultraGrid1.TabIndex = 0;
            this.ultraGrid1.Text = "ultraGrid1";
            // 
            // phDropDownTreeView1
            // 
            this.phDropDownTreeView1.AlignLeft = true;
            this.phDropDownTreeView1.ForFilterSort = false;
            this.phDropDownTreeView1.Location = new System.Drawing.Point(392, 172);
            this.phDropDownTreeView1.Name = "phDropDownTreeView1";
            this.phDropDownTreeView1.SelectSimilarItem = false;
            this.phDropDownTreeView1.Size = new System.Drawing.Size(154, 28);
            this.phDropDownTreeView1.TabIndex = 1;
            this.phDropDownTreeView1.Visible = false;
            this.phDropDownTreeView1.PHAfterEditorButtonCloseUp += new Infragistics.Win.UltraWinEditors.EditorButtonEventHandler(this.phDropDownTreeView1_PHAfterEditorButtonCloseUp);
            this.phDropDownTreeView1.PHBeforeEditorButtonDropDown += new Infragistics.Win.UltraWinEditors.BeforeEditorButtonDropDownEventHandler(this.phDropDownTreeView1_PHBeforeEditorButtonDropDown);
            this.phDropDownTreeView1.PHBeforeSelect += new Infragistics.Win.UltraWinTree.BeforeNodeSelectEventHandler(this.phDropDownTreeView1_PHBeforeSelect);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(571, 212);
            this.Controls.Add(this.phDropDownTreeView1);
            this.Controls.Add(this.ultraGrid1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// _ds feeds the grid's rows, while _testers holds every tester, roots and children alike,
        /// for filling the tree.
        /// </summary>
        IList<DataSource> _ds = new List<DataSource>();
        IList<Tester> _testers = new List<Tester>();

        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid1;
        private PHDropDownTreeView phDropDownTreeView1;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Ids 1 to 4 are distinct, so each node key built from an Id is unique; level2_1 is a
            // grandchild of Root.
            Tester root = new Tester { Id = 1, Name = "Root", Parent = null };

            Tester level1_1 = new Tester { Id = 2, Name = "Level1_1", Parent = root };
            Tester level1_2 = new Tester { Id = 3, Name = "Level1_2", Parent = root };

            Tester level2_1 = new Tester { Id = 4, Name = "level2_1", Parent = level1_1 };

            _testers.Add(root);
            _testers.Add(level1_1);
            _testers.Add(level1_2);
            _testers.Add(level2_1);

            // The grid gets two rows: the first row's tester Level1_1 maps to key organisation_2,
            // and the second row's level2_1 maps to organisation_4.
            _ds.Add(new DataSource() { Id = 1, Tester = level1_1 });
            _ds.Add(new DataSource() { Id = 2, Tester = level2_1 });

            ultraGrid1.DataSource = _ds;

            FormUtility.FillTree(this.phDropDownTreeView1.TreeView, _testers);
            
            // This relies on the binding above, which creates the Tester column from DataSource's
            // Tester property.
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["Tester"].EditorComponent = this.phDropDownTreeView1;
        }

        private void phDropDownTreeView1_PHBeforeEditorButtonDropDown(object sender, Infragistics.Win.UltraWinEditors.BeforeEditorButtonDropDownEventArgs e)
        {
            // Clearing first means a row with no tester opens with nothing selected, instead of
            // keeping the previous row's choice.
            this.phDropDownTreeView1.TreeView.SelectedNodes.Clear();
            //make sure everything is collapsed
            this.phDropDownTreeView1.TreeView.CollapseAll();

            Infragistics.Win.UltraWinGrid.UltraGridRow row = this.ultraGrid1.ActiveRow;
            if (row != null)
            {
                Infragistics.Win.UltraWinGrid.UltraGridCell cell = row.Cells["Tester"];
                if (cell != null && cell.Value != null)
                {
                    // FormUtility keys each node "organisation_" plus the tester's Id, e.g.
                    // "organisation_2". If no node has that key, nothing is preselected.
                    Infragistics.Win.UltraWinTree.UltraTreeNode node = this.phDropDownTreeView1.TreeView.GetNodeByKey(FormUtility.TREE_NODE_ORGANISATION + ((Tester)cell.Value).Id);
                    if (node != null)
                    {
                        node.Selected = true;
                    }
                }
            }
        }

        private void phDropDownTreeView1_PHBeforeSelect(object sender, Infragistics.Win.UltraWinTree.BeforeSelectEventArgs e)
        {
            // A single node without the prefix cancels the whole selection, even if the other new
            // nodes carry it, because Cancel is never reset to false.
            foreach (Infragistics.Win.UltraWinTree.UltraTreeNode node in e.NewSelections)
            {
                if (!node.Key.Contains(FormUtility.TREE_NODE_ORGANISATION))
                {
                    e.Cancel = true;
                }
            }
        }

        private void phDropDownTreeView1_PHAfterEditorButtonCloseUp(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
        {
            // If the tree is closed with nothing selected, the cell keeps its old value.
            if (this.phDropDownTreeView1.TreeView.SelectedNodes != null && this.phDropDownTreeView1.TreeView.SelectedNodes.Count > 0)
            {
                if (this.ultraGrid1.ActiveRow != null)
                {
                    Infragistics.Win.UltraWinGrid.UltraGridRow row = this.ultraGrid1.ActiveRow;
                    // Only the first selected node counts, and its Tag goes straight into the
                    // cell, so the Tag must be a value the Tester column accepts.
                    row.Cells["Tester"].Value = this.phDropDownTreeView1.TreeView.SelectedNodes[0].Tag;
                }
            }
        }
    }
}
