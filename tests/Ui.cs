/*
 * Test harness that runs a WinForms form on a dedicated STA thread and feeds it real X input
 * through xdotool. The constructor starts the message loop and waits until the form is shown. Do
 * marshals reads and writes onto that thread, and every input helper ends in Settle, so the events
 * it causes have run before the caller asserts. Parallel test runs are turned off because every
 * test shares one pointer and one keyboard.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsApplication13.Tests
{
    /// <summary>
    /// Runs a form in its own message loop, as Program.Main does, and drives it as a user would:
    /// real X input through xdotool. Do runs code on the form's thread.
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        private readonly Thread thread;
        private Form form;

        public Ui(Func<Form> create)
        {
            using (ManualResetEvent shown = new ManualResetEvent(false))
            {
                // create runs on the new thread, so the form and its controls belong to it, and
                // Application.Run pumps their messages until the form closes.
                thread = new Thread(() =>
                {
                    form = create();
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = Point.Empty;
                    form.Shown += delegate { shown.Set(); };
                    Application.Run(form);
                });
                // WinForms needs a single-threaded apartment for its UI thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Blocks the test thread for up to 30 seconds waiting for Shown, then lets the
                // first layout and paint settle.
                if (!shown.WaitOne(30000))
                    throw new TimeoutException("the form was not shown");
            }
            Settle();
        }

        public Form Form
        {
            get { return form; }
        }

        public T Do<T>(Func<T> function)
        {
            // Invoke blocks until the function has run on the form's thread; the result comes back
            // as object and is cast to T.
            return (T)form.Invoke(function);
        }

        public void Do(Action action)
        {
            form.Invoke(action);
        }

        /// <summary>
        /// Waits for the input sent to reach the form and for the events it causes.
        /// </summary>
        public void Settle()
        {
            // A fixed 150 ms pause gives the X server time to deliver the input, then DoEvents on
            // the form's thread processes whatever has queued.
            Thread.Sleep(150);
            Do(() => Application.DoEvents());
        }

        public void Xdotool(string arguments)
        {
            // Waits for xdotool to exit before settling, so each input step finishes before the
            // next one starts.
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
            Settle();
        }

        public void Click(Control control, Point point, int count = 1)
        {
            Point screen = Do(() => control.PointToScreen(point));
            // Button 1 is the left button; a count of 2 with the 80 ms gap gives a double-click.
            Xdotool(string.Format("mousemove {0} {1} click --repeat {2} --delay 80 1", screen.X, screen.Y, count));
        }

        public void Click(UltraTree tree, UltraTreeNode node, int count = 1)
        {
            Point point = Do(() =>
            {
                // Hit-tests the tree's client area on a grid of every 2nd row and every 4th
                // column, and returns the first point whose UI element belongs to the node; a
                // collapsed or scrolled-off node is never found, so the search throws.
                for (int y = 1; y < tree.Height; y += 2)
                {
                    for (int x = 1; x < tree.Width; x += 4)
                    {
                        if (tree.UIElement.ElementFromPoint(new Point(x, y)).GetContext(typeof(UltraTreeNode)) == node)
                            return new Point(x, y);
                    }
                }
                throw new InvalidOperationException("node not shown: " + node.Text);
            });
            Click(tree, point, count);
        }

        public void Key(string keys)
        {
            Xdotool("key " + keys);
        }

        public void HoldingCtrl(Action action)
        {
            // Parks the pointer near the form's bottom-right corner before pressing Ctrl.
            Point corner = Do(() => form.PointToScreen(new Point(form.ClientSize.Width - 2, form.ClientSize.Height - 2)));
            Xdotool(string.Format("mousemove {0} {1} keydown ctrl", corner.X, corner.Y));
            try
            {
                action();
            }
            finally
            {
                // Released in finally so that a failing action does not leave Ctrl held down for
                // later tests.
                Xdotool("keyup ctrl");
            }
        }

        /// <summary>
        /// A form holding the control and, after it in the tab order, a TextBox.
        /// </summary>
        public static Form Host(Control control, int width)
        {
            Form form = new Form { ClientSize = new Size(width, 300) };
            form.Controls.Add(control);
            // Added after the control, so it follows the control in the tab order.
            form.Controls.Add(new TextBox { Location = new Point(10, 250) });
            return form;
        }

        public static UltraTreeNode Node(TreeNodesCollection nodes, string key, string text)
        {
            // Tag starts out equal to the key, so Tags differ unless a test overwrites them.
            UltraTreeNode node = new UltraTreeNode { Key = key, Text = text, Tag = key };
            nodes.Add(node);
            return node;
        }

        public static string[] Texts(UltraTree tree)
        {
            // Sorted so that comparisons do not depend on selection order.
            return tree.SelectedNodes.Select(n => n.Text).OrderBy(t => t).ToArray();
        }

        public void Dispose()
        {
            // Closing the form ends Application.Run, and Join waits for the thread to exit before
            // the next test builds its own form.
            Do(form.Close);
            thread.Join();
        }
    }
}
