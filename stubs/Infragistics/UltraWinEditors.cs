// Stand-in for the Infragistics controls (see README.md): the combo editor of
// Infragistics.Win.UltraWinEditors that src/ uses, written from its callers on top of
// System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class EditorButtonEventArgs : EventArgs
    {
        public EditorButtonEventArgs(EditorButtonBase button)
        {
            Button = button;
        }

        public EditorButtonBase Button { get; private set; }
    }

    public class BeforeEditorButtonDropDownEventArgs : CancelEventArgs
    {
        public BeforeEditorButtonDropDownEventArgs(EditorButtonBase button)
        {
            Button = button;
        }

        public EditorButtonBase Button { get; private set; }
    }

    public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

    public delegate void BeforeEditorButtonDropDownEventHandler(object sender, BeforeEditorButtonDropDownEventArgs e);

    public class EditorButtonBase
    {
        internal UltraComboEditor Owner { get; set; }
    }

    public class EditorButtonsCollection
    {
        private readonly List<EditorButtonBase> buttons = new List<EditorButtonBase>();
        private readonly UltraComboEditor owner;

        internal EditorButtonsCollection(UltraComboEditor owner)
        {
            this.owner = owner;
        }

        public EditorButtonBase this[int index]
        {
            get { return buttons[index]; }
        }

        public void Add(EditorButtonBase button)
        {
            button.Owner = owner;
            buttons.Add(button);
        }
    }

    /// <summary>
    /// A button that shows its Control in a popup under the editor, or under the grid cell that
    /// asked for it.
    /// </summary>
    public class DropDownEditorButton : EditorButtonBase
    {
        private Popup popup;
        private ToolStripControlHost host;
        private Control currentAnchor;

        public Control Control { get; set; }
        public Size PreferredDropDownSize { get; set; }
        public DefaultableBoolean RightAlignDropDown { get; set; }

        public bool IsDroppedDown
        {
            get { return popup != null && popup.Visible; }
        }

        public void DropDown()
        {
            DropDown(Owner, Owner.ClientRectangle);
        }

        public void CloseUp()
        {
            if (IsDroppedDown)
                popup.Dismiss();
        }

        internal void DropDown(Control anchor, Rectangle bounds)
        {
            BeforeEditorButtonDropDownEventArgs e = new BeforeEditorButtonDropDownEventArgs(this);
            Owner.OnBeforeEditorButtonDropDown(e);
            if (e.Cancel)
                return;

            if (popup == null)
            {
                host = new ToolStripControlHost(Control) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
                popup = new Popup { AutoSize = false, Padding = Padding.Empty };
                popup.Items.Add(host);
                popup.Closed += delegate
                {
                    if (Owner.IsDisposed)
                        return;
                    if (Control.ContainsFocus)
                        currentAnchor.Focus();
                    Owner.OnAfterEditorButtonCloseUp(new EditorButtonEventArgs(this));
                };
                Owner.Disposed += delegate
                {
                    popup.Dismiss();
                    popup.Dispose();
                };
            }

            currentAnchor = anchor;
            Size size = PreferredDropDownSize.IsEmpty ? Control.Size : PreferredDropDownSize;
            int left = RightAlignDropDown == DefaultableBoolean.True ? bounds.Right - size.Width : bounds.Left;
            popup.Size = size;
            host.Size = size;
            Control.Visible = true;
            popup.Show(anchor.PointToScreen(new Point(left, bounds.Bottom)));
            Control.Focus();
        }

        private class Popup : ToolStripDropDown
        {
            /// <summary>
            /// Closes as Escape does: under Mono, Close alone leaves the popup holding the keyboard.
            /// </summary>
            internal void Dismiss()
            {
                ProcessDialogKey(Keys.Escape);
                Close();
            }

            // Tab goes on to the hosted control instead of moving among the popup's items.
            protected override bool ProcessDialogKey(Keys keyData)
            {
                return (keyData & Keys.KeyCode) != Keys.Tab && base.ProcessDialogKey(keyData);
            }
        }
    }

    /// <summary>
    /// A box showing the selected item's text, with a drop-down arrow at its right.
    /// </summary>
    public class UltraComboEditor : Control, ISupportInitialize
    {
        private const int ArrowWidth = 17;
        private readonly ValueListItemsCollection items = new ValueListItemsCollection();
        private object selectedItem;

        public UltraComboEditor()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = true;
            ButtonsRight = new EditorButtonsCollection(this);
            Editor = new ComboEmbeddableEditor(this);
            items.Cleared += delegate
            {
                selectedItem = null;
                Invalidate();
            };
        }

        public event CancelEventHandler BeforeDropDown;
        public event EventHandler ValueChanged;
        public event BeforeEditorButtonDropDownEventHandler BeforeEditorButtonDropDown;
        public event EditorButtonEventHandler AfterEditorButtonCloseUp;

        public EmbeddableEditorBase Editor { get; private set; }
        public bool ReadOnly { get; set; }
        public EditorButtonsCollection ButtonsRight { get; private set; }
        public AutoCompleteMode AutoCompleteMode { get; set; }
        public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }
        public DropDownStyle DropDownStyle { get; set; }

        public ValueListItemsCollection Items
        {
            get { return items; }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(value, selectedItem))
                    return;
                selectedItem = value;
                Invalidate();
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        public override string Text
        {
            get { return selectedItem == null ? string.Empty : selectedItem.ToString(); }
        }

        private Rectangle ArrowBounds
        {
            get { return new Rectangle(Width - ArrowWidth, 0, ArrowWidth, Height); }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        internal void OnBeforeEditorButtonDropDown(BeforeEditorButtonDropDownEventArgs e)
        {
            if (BeforeEditorButtonDropDown != null)
                BeforeEditorButtonDropDown(this, e);
        }

        internal void OnAfterEditorButtonCloseUp(EditorButtonEventArgs e)
        {
            if (AfterEditorButtonCloseUp != null)
                AfterEditorButtonCloseUp(this, e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            // Nothing reads the Cancel value that BeforeDropDown handlers set, and no list of
            // Items drops down, unlike Infragistics, where the arrow opens the item list unless a
            // handler cancels it.
            if (e.Button == MouseButtons.Left && ArrowBounds.Contains(e.Location) && BeforeDropDown != null)
                BeforeDropDown(this, new CancelEventArgs());
        }

        /// <summary>
        /// Only paints the selected item's text, with no typing handled, so DropDownStyle,
        /// AutoCompleteMode and ReadOnly are stored but never read, unlike Infragistics, where the
        /// DropDown style lets the user edit the text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Window);
            ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
            Rectangle text = new Rectangle(3, 0, Width - ArrowWidth - 3, Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, text, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            ControlPaint.DrawComboButton(e.Graphics, ArrowBounds, ButtonState.Normal);
        }

        private class ComboEmbeddableEditor : EmbeddableEditorBase
        {
            private readonly UltraComboEditor owner;

            internal ComboEmbeddableEditor(UltraComboEditor owner)
            {
                this.owner = owner;
            }

            internal override void DropDown(Control anchor, Rectangle bounds)
            {
                ((DropDownEditorButton)owner.ButtonsRight[0]).DropDown(anchor, bounds);
            }
        }
    }
}
