/*
 * Checks PHTreeView's selection modes and how its filter-sort mode spreads a selection to
 * subtrees, parents and nodes that share a Tag. It also checks the F4 key, the background colour
 * and the events the tree passes on to subscribers. Tests build the tree through Show, which runs
 * the setup on the form's thread. Selections are compared as sorted node texts, so their order
 * does not matter.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Xunit;

namespace WindowsFormsApplication13.Tests
{
    public class PHTreeViewTests
    {
        /// <summary>
        /// Shows a form holding the tree and a TextBox. Its nodes: A(A1(A1x), A2), B(B1); A2 and B1
        /// share a Tag.
        /// </summary>
        private static Ui Show(Action<PHTreeView> setUp)
        {
            // A2 and B1 get Tag "shared" after Ui.Node has set each Tag to the node's key, so
            // these two are the only nodes with equal Tags.
            return new Ui(() =>
            {
                PHTreeView view = new PHTreeView { Location = new Point(10, 10), Size = new Size(200, 200) };
                UltraTreeNode a = Ui.Node(view.TreeView.Nodes, "a", "A");
                Ui.Node(Ui.Node(a.Nodes, "a1", "A1").Nodes, "a1x", "A1x");
                Ui.Node(a.Nodes, "a2", "A2").Tag = "shared";
                Ui.Node(Ui.Node(view.TreeView.Nodes, "b", "B").Nodes, "b1", "B1").Tag = "shared";
                setUp(view);
                return Ui.Host(view, 400);
            });
        }

        private static PHTreeView View(Ui ui)
        {
            return ui.Form.Controls.OfType<PHTreeView>().Single();
        }

        private static UltraTreeNode Node(Ui ui, string key)
        {
            // Looked up on the form's thread, like every other access to the tree.
            return ui.Do(() => View(ui).TreeView.GetNodeByKey(key));
        }

        private static string[] Selected(Ui ui)
        {
            return ui.Do(() => Ui.Texts(View(ui).TreeView));
        }

        [Fact]
        public void SelectionModeSetsTheTree()
        {
            // Built on the test thread without a form; only property values are read.
            PHTreeView view = new PHTreeView();
            Assert.Equal(SelectType.Extended, view.TreeView.Override.SelectionType);
            Assert.Equal(SelectionBehavior.MultiSelect, view.TreeView.SelectionBehavior);

            view.SelectionMode = SelectionModes.Multiple;
            Assert.Equal(SelectType.Extended, view.TreeView.Override.SelectionType);
            Assert.Equal(SelectionBehavior.RangeSelect, view.TreeView.SelectionBehavior);
        }

        [Fact]
        public void MultipleKeepsSubtreesAndParentsInStep()
        {
            // ExpandAll runs first so that every node is on screen, because Ui.Click needs the
            // node to be visible.
            using (Ui ui = Show(v => { v.SelectionMode = SelectionModes.Multiple; v.TreeView.ExpandAll(); }))
            {
                UltraTree tree = View(ui).TreeView;
                // Clicking A selects its whole subtree. Ctrl-clicking A2 drops both A2 and A,
                // since A no longer has all its children selected; Ctrl-clicking A2 again restores
                // both.
                ui.Click(tree, Node(ui, "a"));
                Assert.Equal(new[] { "A", "A1", "A1x", "A2" }, Selected(ui));

                ui.HoldingCtrl(() => ui.Click(tree, Node(ui, "a2")));
                Assert.Equal(new[] { "A1", "A1x" }, Selected(ui));

                ui.HoldingCtrl(() => ui.Click(tree, Node(ui, "a2")));
                Assert.Equal(new[] { "A", "A1", "A1x", "A2" }, Selected(ui));
            }
        }

        [Fact]
        public void ForFilterSortTakesSubtreesAndCtrlAppliesOnlyTheDifference()
        {
            using (Ui ui = Show(v => v.ForFilterSort = true))
            {
                // Selecting A1 in code also selects A1x and expands the path A, A1, A1x.
                ui.Do(() => Node(ui, "a1").Selected = true);
                Assert.Equal(new[] { "A1", "A1x" }, Selected(ui));
                Assert.True(ui.Do(() => Node(ui, "a").Expanded && Node(ui, "a1").Expanded && Node(ui, "a1x").Expanded));

                ui.Do(() => Node(ui, "a").Selected = true);
                // Without Ctrl, clearing A2 is expected to change nothing, and all four nodes stay
                // selected.
                ui.Do(() => Node(ui, "a2").Selected = false);
                Assert.Equal(new[] { "A", "A1", "A1x", "A2" }, Selected(ui));

                // With Ctrl held, clearing A2 drops A2 and its parent A, leaving A1 and A1x.
                ui.HoldingCtrl(() => ui.Do(() => Node(ui, "a2").Selected = false));
                Assert.Equal(new[] { "A1", "A1x" }, Selected(ui));
            }
        }

        [Fact]
        public void ForFilterSortSelectsAndDropsSimilarLeavesTogether()
        {
            using (Ui ui = Show(v => { v.ForFilterSort = true; v.SelectSimilarItem = true; }))
            {
                // Selecting A2 also selects B1, the other node with Tag "shared", and expands B so
                // that B1 is visible.
                ui.Do(() => Node(ui, "a2").Selected = true);
                Assert.Equal(new[] { "A2", "B1" }, Selected(ui));
                Assert.True(ui.Do(() => Node(ui, "b").Expanded));

                // Clearing one of the pair with Ctrl clears both.
                ui.HoldingCtrl(() => ui.Do(() => Node(ui, "a2").Selected = false));
                Assert.Empty(Selected(ui));
            }
        }

        [Fact]
        public void F4ExpandsAllThenCollapsesAll()
        {
            using (Ui ui = Show(v => { }))
            {
                UltraTree tree = View(ui).TreeView;
                // Clicking B gives the tree focus; the first F4 expands every node and the second
                // collapses every node.
                ui.Click(tree, Node(ui, "b"));
                ui.Key("F4");
                Assert.True(ui.Do(() => Node(ui, "a").Expanded && Node(ui, "a1").Expanded && Node(ui, "b").Expanded));

                ui.Key("F4");
                Assert.False(ui.Do(() => Node(ui, "a").Expanded || Node(ui, "a1").Expanded || Node(ui, "b").Expanded));
            }
        }

        [Fact]
        public void TreeColorPaintsTheBackground()
        {
            using (Ui ui = Show(v => v.TreeColor = Color.Red))
            {
                Color corner = ui.Do(() =>
                {
                    UltraTree tree = View(ui).TreeView;
                    // Renders the tree into a bitmap and samples a pixel 5 in from the
                    // bottom-right corner. The two colours are compared by ToArgb because
                    // Color.Equals also checks whether a colour is named, so Color.Red would not
                    // equal a sampled pixel.
                    using (Bitmap bitmap = new Bitmap(tree.Width, tree.Height))
                    {
                        tree.DrawToBitmap(bitmap, tree.ClientRectangle);
                        return bitmap.GetPixel(tree.Width - 5, tree.Height - 5);
                    }
                });
                Assert.Equal(Color.Red.ToArgb(), corner.ToArgb());
            }
        }

        [Fact]
        public void TreeEventsReachSubscribers()
        {
            string names = "";
            // Handlers are attached during setup on the form's thread, and names records the order
            // in which they fire.
            using (Ui ui = Show(v =>
            {
                v.PHBeforeSelect += delegate { names += "BeforeSelect "; };
                v.PHAfterSelect += delegate { names += "AfterSelect "; };
                v.PHBeforeExpand += delegate { names += "BeforeExpand "; };
                v.PHAfterExpand += delegate { names += "AfterExpand "; };
                v.PHPreviewKeyDown += delegate { names += "PreviewKeyDown "; };
                v.PHKeyPress += delegate { names += "KeyPress "; };
                v.PHMouseDoubleClick += delegate { names += "MouseDoubleClick "; };
                v.PHLeave += delegate { names += "Leave "; };
            }))
            {
                UltraTree tree = View(ui).TreeView;
                ui.Do(() => Node(ui, "a").Expanded = true);
                // Expanding A in code gives the expand pair. Double-clicking B selects it and then
                // raises the double-click. Typing x gives PreviewKeyDown, then KeyPress. Clicking
                // the TextBox makes the tree raise Leave.
                ui.Click(tree, Node(ui, "b"), 2);
                ui.Key("x");
                ui.Click(ui.Form.Controls.OfType<TextBox>().Single(), new Point(5, 5));
                Assert.Equal("BeforeExpand AfterExpand BeforeSelect AfterSelect MouseDoubleClick PreviewKeyDown KeyPress Leave ", names);
            }
        }
    }
}
