// Stand-in for the Infragistics controls (see README.md): the shared types of Infragistics.Win
// that src/ uses, written from its callers on top of System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum AutoCompleteMode { None }

    public enum ButtonDisplayStyle { Always }

    public enum DropDownStyle { DropDown }

    public enum HeaderStyle { WindowsVista }

    public class Appearance
    {
        private Color backColor;

        internal event EventHandler Changed;

        public Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                if (Changed != null)
                    Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A part of a control's surface; GetContext gives the object it shows.
    /// </summary>
    public class UIElement
    {
        private readonly object context;

        internal UIElement(object context)
        {
            this.context = context;
        }

        public virtual UIElement ElementFromPoint(Point point)
        {
            return this;
        }

        public object GetContext(Type type)
        {
            return type.IsInstanceOfType(context) ? context : null;
        }
    }

    public interface IProvidesEmbeddableEditor
    {
        EmbeddableEditorBase Editor { get; }
    }

    /// <summary>
    /// The editor a control lends to a grid column: it drops down under a cell.
    /// </summary>
    public abstract class EmbeddableEditorBase
    {
        internal abstract void DropDown(Control anchor, Rectangle bounds);
    }

    public class ValueList
    {
        private readonly ValueListItemsCollection valueListItems = new ValueListItemsCollection();

        public ValueListItemsCollection ValueListItems
        {
            get { return valueListItems; }
        }
    }

    public class ValueListItemsCollection
    {
        private readonly List<object> items = new List<object>();

        internal event EventHandler Cleared;

        public int Count
        {
            get { return items.Count; }
        }

        public object this[int index]
        {
            get { return items[index]; }
        }

        public void Add(object item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
            if (Cleared != null)
                Cleared(this, EventArgs.Empty);
        }
    }
}
