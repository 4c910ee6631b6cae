/*
 * Drives Form1 through its grid and drop-down tree and checks the results. Loading fills both.
 * Clicking a row's Tester cell drops the tree under that cell with the row's tester selected.
 * Picking another node and clicking away writes it back to that row only. Closing with nothing
 * selected keeps the old value, and selecting a node whose key is not an organisation key is
 * refused.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Xunit;

namespace WindowsFormsApplication13.Tests
{
    public class Form1Tests
    {
        private static string Describe(TreeNodesCollection nodes)
        {
            // Writes each node's text, then its children in brackets, all joined by commas: a Root
            // over Level1_1 (holding level2_1) and Level1_2 gives
            // "Root(Level1_1(level2_1),Level1_2)".
            return string.Join(",", nodes.Select(n => n.Text + (n.HasNodes ? "(" + Describe(n.Nodes) + ")" : "")));
        }

        private static UltraGrid Grid(Ui ui)
        {
            return ui.Form.Controls.OfType<UltraGrid>().Single();
        }

        private static PHDropDownTreeView DropDown(Ui ui)
        {
            return ui.Form.Controls.OfType<PHDropDownTreeView>().Single();
        }

        private static string TesterOf(Ui ui, int row)
        {
            // Reads the tester from the object bound to the row rather than from the displayed
            // cell, so the assertions check the data itself.
            return ui.Do(() => ((DataSource)Grid(ui).Rows[row].DataBoundItem).Tester.Name);
        }

        private static string[] Selected(Ui ui)
        {
            return ui.Do(() => DropDown(ui).TreeView.SelectedNodes.Select(n => n.Text).ToArray());
        }

        /// <summary>
        /// Shows Form1 and clicks the Tester cell of the given row.
        /// </summary>
        private static Ui ClickTester(int row)
        {
            Ui ui = new Ui(() => new Form1());
            // Column 1 is the Tester column; aiming 10 pixels in from the cell's left edge at
            // mid-height keeps the click inside the cell.
            Rectangle cell = ui.Do(() => Grid(ui).GetCellDisplayRectangle(1, row, false));
            ui.Click(Grid(ui), new Point(cell.X + 10, cell.Y + cell.Height / 2));
            return ui;
        }

        [Fact]
        public void LoadFillsGridAndTree()
        {
            using (Ui ui = new Ui(() => new Form1()))
            {
                Assert.Equal(new object[] { "Level1_1", "level2_1" }, ui.Do(() => Grid(ui).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Tester"].FormattedValue).ToArray()));
                Assert.Equal("Root(Level1_1(level2_1),Level1_2)", ui.Do(() => Describe(DropDown(ui).TreeView.Nodes)));
            }
        }

        [Fact]
        public void PickingATesterWritesItToTheRow()
        {
            using (Ui ui = ClickTester(1))
            {
                UltraTree tree = DropDown(ui).TreeView;
                DropDownEditorButton button = (DropDownEditorButton)DropDown(ui).ComboEditor.ButtonsRight[0];
                Rectangle cell = ui.Do(() => Grid(ui).RectangleToScreen(Grid(ui).GetCellDisplayRectangle(1, 1, false)));
                Assert.True(ui.Do(() => button.IsDroppedDown));
                // The tree's top-left corner must sit at the cell's bottom-left corner on screen,
                // the left-aligned drop-down position.
                Assert.Equal(new Point(cell.Left, cell.Bottom), ui.Do(() => tree.PointToScreen(Point.Empty)));
                Assert.Equal(new[] { "level2_1" }, Selected(ui));
                Assert.False(ui.Do(() => tree.GetNodeByKey("organisation_1").Expanded));

                ui.Do(() => tree.GetNodeByKey("organisation_1").Expanded = true);
                ui.Click(tree, tree.GetNodeByKey("organisation_3"));
                // A click outside the popup, near the form's lower-left corner, is expected to
                // close it, as the next assertion checks.
                ui.Click(ui.Form, new Point(20, ui.Form.ClientSize.Height - 10));

                Assert.False(ui.Do(() => button.IsDroppedDown));
                Assert.Equal("Level1_2", TesterOf(ui, 1));
                Assert.Equal("Level1_2", ui.Do(() => Grid(ui).Rows[1].Cells[1].FormattedValue));
                // Row 0 must keep its tester, so only the clicked row changes.
                Assert.Equal("Level1_1", TesterOf(ui, 0));
            }
        }

        [Fact]
        public void ClosingWithNothingSelectedLeavesTheRow()
        {
            using (Ui ui = ClickTester(0))
            {
                Assert.Equal(new[] { "Level1_1" }, Selected(ui));
                // Clearing raises no selection event, so Escape then closes the drop-down with
                // nothing selected.
                ui.Do(() => DropDown(ui).TreeView.SelectedNodes.Clear());
                ui.Key("Escape");

                Assert.False(ui.Do(() => DropDown(ui).TreeView.Visible));
                Assert.Equal("Level1_1", TesterOf(ui, 0));
            }
        }

        [Fact]
        public void NodesWithoutTheOrganisationKeyAreRefused()
        {
            using (Ui ui = ClickTester(0))
            {
                ui.Do(() =>
                {
                    UltraTreeNode other = new UltraTreeNode { Key = "other_9", Text = "Other" };
                    DropDown(ui).TreeView.Nodes.Add(other);
                    // Setting Selected goes through the tree's BeforeSelect, so a handler that
                    // cancels leaves Level1_1 selected, which the assertion below checks.
                    other.Selected = true;
                });

                Assert.Equal(new[] { "Level1_1" }, Selected(ui));
            }
        }
    }
}
