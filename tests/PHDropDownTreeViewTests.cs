/*
 * Drives PHDropDownTreeView with real mouse and key input, then checks its text, its drop-down
 * tree and the events it raises. Each test builds a fresh form through Show, and the setup lambda
 * runs on that form's own thread. State is read back through ui.Do because the controls belong to
 * that thread. Small helpers find the control on the form, tell whether the drop-down button is
 * open, click the arrow and measure the tree's rectangle on screen.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTree;
using Xunit;

namespace WindowsFormsApplication13.Tests
{
    public class PHDropDownTreeViewTests
    {
        /// <summary>
        /// Shows a form holding the control (150 wide, at the given left) and a TextBox after it in
        /// the tab order. Its tree: Étoile(Beta, Carré), Delta(Beta); Carré's key lacks "organisation_".
        /// </summary>
        private static Ui Show(int left = 400, Action<PHDropDownTreeView> setUp = null)
        {
            // The lambda runs on the Ui's thread, so any setUp is applied before the form is
            // shown; the host is 800 wide.
            return new Ui(() =>
            {
                PHDropDownTreeView control = new PHDropDownTreeView { Location = new Point(left, 10), Size = new Size(150, 21) };
                UltraTreeNode etoile = Ui.Node(control.TreeView.Nodes, "organisation_1", "Étoile");
                Ui.Node(etoile.Nodes, "organisation_2", "Beta");
                Ui.Node(etoile.Nodes, "x_3", "Carré");
                Ui.Node(Ui.Node(control.TreeView.Nodes, "organisation_4", "Delta").Nodes, "organisation_5", "Beta");
                if (setUp != null)
                    setUp(control);
                return Ui.Host(control, 800);
            });
        }

        private static PHDropDownTreeView Control(Ui ui)
        {
            return ui.Form.Controls.OfType<PHDropDownTreeView>().Single();
        }

        private static bool DroppedDown(Ui ui)
        {
            // Takes the first right-side button as the drop-down button; IsDroppedDown tells
            // whether its tree is open.
            return ui.Do(() => ((DropDownEditorButton)Control(ui).ComboEditor.ButtonsRight[0]).IsDroppedDown);
        }

        private static void ClickArrow(Ui ui)
        {
            UltraComboEditor combo = Control(ui).ComboEditor;
            // Clicks 6 pixels in from the editor's right edge at half its height, where the arrow
            // button sits.
            ui.Click(combo, new Point(combo.Width - 6, combo.Height / 2));
        }

        private static Rectangle TreeOnScreen(Ui ui)
        {
            // The tree's client area in screen coordinates, so its edges can be compared with the
            // editor's.
            return ui.Do(() => Control(ui).TreeView.RectangleToScreen(Control(ui).TreeView.ClientRectangle));
        }

        [Fact]
        public void SetValueShowsTheSelectionAndClearingEmptiesIt()
        {
            using (Ui ui = Show())
            {
                PHDropDownTreeView control = Control(ui);
                int changes = 0;
                ui.Do(() =>
                {
                    // The two SetValue calls add to one selection: the text lists both names as
                    // Beta, Delta, not in the order they were set, and the active node is the last
                    // one set. These two calls plus the clear below account for the three
                    // ValueChanged counts.
                    control.ValueChanged += delegate { changes++; };
                    control.SetValue("organisation_4");
                    control.SetValue("organisation_2");
                });
                Assert.Equal("Beta, Delta", ui.Do(() => control.Text));
                Assert.Equal("organisation_2", ui.Do(() => control.TreeView.ActiveNode.Key));

                ui.Do(() => control.ClearSelection());
                Assert.Equal("", ui.Do(() => control.Text));
                Assert.Equal(3, changes);

                ui.Do(() => control.SetValue("organisation_4"));
                // Clicking the editor focuses it, and Delete then clears the text and raises
                // ValueChanged once more: one count for SetValue and one for Delete bring the
                // total to 5.
                ui.Click(control.ComboEditor, new Point(10, 10));
                ui.Key("Delete");
                Assert.Equal("", ui.Do(() => control.Text));
                Assert.Equal(5, changes);
            }
        }

        [Fact]
        public void FilterAndSimilarItemShapeTheText()
        {
            using (Ui ui = Show())
            {
                PHDropDownTreeView control = Control(ui);
                Assert.Equal("Beta", ui.Do(() =>
                {
                    // With the Organisation filter, Carré (key x_3) is selected but left out of
                    // the text, so only Beta shows.
                    control.TextFilter = TreeViewTypeFilter.Organisation;
                    control.SetValue("x_3");
                    control.SetValue("organisation_2");
                    return control.Text;
                }));

                Assert.Equal("Beta, Carré", ui.Do(() =>
                {
                    // Lifting the filter lets Carré show again; with SelectSimilarItem on,
                    // choosing the Beta under Delta still yields Beta only once in the text.
                    control.TextFilter = TreeViewTypeFilter.None;
                    control.SelectSimilarItem = true;
                    control.SetValue("organisation_5");
                    return control.Text;
                }));
            }
        }

        [Fact]
        public void ArrowDropsTheTreeAndClosingRefreshesTextOrTellsTheHandler()
        {
            using (Ui ui = Show())
            {
                PHDropDownTreeView control = Control(ui);
                // Editor rectangle in screen coordinates; at left 400 the dropped tree is expected
                // to hang directly below it, with the right edges aligned.
                Rectangle combo = ui.Do(() => control.RectangleToScreen(control.ComboEditor.Bounds));
                ClickArrow(ui);
                Assert.True(DroppedDown(ui));
                Assert.Equal(combo.Bottom, TreeOnScreen(ui).Top);
                Assert.Equal(combo.Right, TreeOnScreen(ui).Right);

                // Choosing a node while the tree is open leaves the text unchanged; the text
                // updates only when Escape closes the tree.
                ui.Click(control.TreeView, control.TreeView.GetNodeByKey("organisation_4"));
                Assert.Equal("", ui.Do(() => control.Text));
                ui.Key("Escape");
                Assert.False(DroppedDown(ui));
                Assert.Equal("Delta", ui.Do(() => control.Text));

                // Once a PHAfterEditorButtonCloseUp handler is attached, closing raises it once
                // and the text keeps Delta instead of taking Étoile.
                int closed = 0;
                ui.Do(() => control.PHAfterEditorButtonCloseUp += delegate { closed++; });
                ClickArrow(ui);
                ui.Click(control.TreeView, control.TreeView.GetNodeByKey("organisation_1"));
                ui.Key("Escape");
                Assert.Equal(1, closed);
                Assert.Equal("Delta", ui.Do(() => control.Text));
            }
        }

        [Fact]
        public void ReadOnlyKeepsTheTreeUp()
        {
            using (Ui ui = Show(setUp: c => c.ReadOnly = true))
            {
                int asked = 0;
                ui.Do(() => Control(ui).PHBeforeEditorButtonDropDown += delegate { asked++; });
                // Neither the arrow nor a typed letter opens the tree, and the before-drop-down
                // event is never raised.
                ClickArrow(ui);
                ui.Key("d");
                Assert.False(DroppedDown(ui));
                Assert.Equal(0, asked);
            }
        }

        [Fact]
        public void AlignLeftReadsBackAndLoadAlignsWhereThereIsRoom()
        {
            // At left 10 the control is expected to report AlignLeft true after load and to drop
            // the tree flush with its own left edge.
            using (Ui ui = Show(10))
            {
                PHDropDownTreeView control = Control(ui);
                Assert.True(ui.Do(() => control.AlignLeft));
                ClickArrow(ui);
                Assert.Equal(ui.Do(() => control.PointToScreen(Point.Empty)).X, TreeOnScreen(ui).Left);
                ui.Key("Escape");

                // The value set reads back through the getter.
                ui.Do(() => control.AlignLeft = false);
                Assert.False(ui.Do(() => control.AlignLeft));
            }
        }

        [Fact]
        public void TreeWidensToItsLongestTextUpToTheCap()
        {
            using (Ui ui = Show())
            {
                PHDropDownTreeView control = Control(ui);
                ClickArrow(ui);
                // With only short texts the tree keeps the control's width of 150.
                Assert.Equal(150, TreeOnScreen(ui).Width);
                ui.Key("Escape");

                ui.Do(() => Ui.Node(control.TreeView.Nodes, "organisation_6", "A rather longer name for a tester"));
                ClickArrow(ui);
                int width = TreeOnScreen(ui).Width;
                // A longer text widens the tree past 150 but stays below the cap.
                Assert.InRange(width, 151, 319);
                ui.Key("Escape");

                ui.Do(() => Ui.Node(control.TreeView.Nodes, "organisation_7", new string('W', 80)));
                ClickArrow(ui);
                // Eighty W characters exceed the cap, so the width stops at 320.
                Assert.Equal(320, TreeOnScreen(ui).Width);
            }
        }

        [Fact]
        public void TypingOpensTheTreeAtTheFirstMatchAndTabMovesOn()
        {
            using (Ui ui = Show())
            {
                PHDropDownTreeView control = Control(ui);
                ui.Click(control.ComboEditor, new Point(10, 10));
                // Typing a letter into the focused editor opens the tree and selects the first
                // node whose text starts with it; lower-case e is expected to match Étoile.
                ui.Key("e");
                Assert.True(DroppedDown(ui));
                Assert.Equal(new[] { "Étoile" }, ui.Do(() => Ui.Texts(control.TreeView)));

                ui.Key("d");
                Assert.Equal(new[] { "Delta" }, ui.Do(() => Ui.Texts(control.TreeView)));

                // Tab closes the tree and moves focus to the TextBox, the next control in the
                // host's tab order.
                ui.Key("Tab");
                Assert.False(DroppedDown(ui));
                Assert.True(ui.Do(() => ui.Form.Controls.OfType<TextBox>().Single().Focused));
            }
        }

        [Fact]
        public void TreeEventsReachTheControlsSubscribers()
        {
            using (Ui ui = Show())
            {
                PHDropDownTreeView control = Control(ui);
                string raised = ui.Do(() =>
                {
                    string names = "";
                    control.PHBeforeSelect += delegate { names += "BeforeSelect "; };
                    control.PHAfterSelect += delegate { names += "AfterSelect "; };
                    control.ValueChanged += delegate { names += "ValueChanged "; };
                    control.PHBeforeExpand += delegate { names += "BeforeExpand "; };
                    // Expected order: the two selection events, then ValueChanged, then
                    // BeforeExpand from expanding the node in code.
                    control.SetValue("organisation_4");
                    control.TreeView.GetNodeByKey("organisation_4").Expanded = true;
                    return names;
                });
                Assert.Equal("BeforeSelect AfterSelect ValueChanged BeforeExpand ", raised);
            }
        }
    }
}
