namespace WindowsFormsApplication13
{
    partial class PHTreeView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTree.Override _override1 = new Infragistics.Win.UltraWinTree.Override();
            this.ultraTree = new Infragistics.Win.UltraWinTree.UltraTree();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTree)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTree
            // 
            this.ultraTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTree.FullRowSelect = true;
            this.ultraTree.HideSelection = false;
            this.ultraTree.IncludeCollapsedDescendantsOnRangeSelection = Infragistics.Win.DefaultableBoolean.True;
            this.ultraTree.Location = new System.Drawing.Point(0, 0);
            this.ultraTree.Name = "ultraTree";
            _override1.AllowCopy = Infragistics.Win.DefaultableBoolean.False;
            _override1.AllowCut = Infragistics.Win.DefaultableBoolean.False;
            _override1.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            _override1.AllowPaste = Infragistics.Win.DefaultableBoolean.False;
            _override1.CellClickAction = Infragistics.Win.UltraWinTree.CellClickAction.SelectNodeOnly;
            _override1.LabelEdit = Infragistics.Win.DefaultableBoolean.False;
            _override1.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Single;
            _override1.Sort = Infragistics.Win.UltraWinTree.SortType.None;
            this.ultraTree.Override = _override1;
            this.ultraTree.SelectionBehavior = Infragistics.Win.UltraWinTree.SelectionBehavior.RangeSelect;
            this.ultraTree.Size = new System.Drawing.Size(150, 150);
            this.ultraTree.TabIndex = 0;
            this.ultraTree.AfterExpand += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.ultraTree_AfterExpand);
            this.ultraTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.ultraTree_AfterSelect);
            this.ultraTree.BeforeExpand += new Infragistics.Win.UltraWinTree.BeforeNodeChangedEventHandler(this.ultraTree_BeforeExpand);
            this.ultraTree.BeforeSelect += new Infragistics.Win.UltraWinTree.BeforeNodeSelectEventHandler(this.ultraTree_BeforeSelect);
            this.ultraTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraTree_KeyDown);
            this.ultraTree.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ultraTree_KeyPress);
            this.ultraTree.Leave += new System.EventHandler(this.ultraTree_Leave);
            this.ultraTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ultraTree_MouseClick);
            this.ultraTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ultraTree_MouseDoubleClick);
            this.ultraTree.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ultraTree_PreviewKeyDown);
            // 
            // PHTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.ultraTree);
            this.Name = "PHTreeView";
            ((System.ComponentModel.ISupportInitialize)(this.ultraTree)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.UltraWinTree.UltraTree ultraTree;
    }
}
