/*
 * Builds an Infragistics tree of Tester objects with one node per tester, keyed by a fixed prefix
 * plus its Id and nested under its parent's node.
 */
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;

namespace WindowsFormsApplication13
{
    internal static class FormUtility
    {
        public const string TREE_NODE_ORGANISATION = "organisation_";

        #region Tree

        public static void FillTree(UltraTree tree, IList<Tester> testers)
        {
            foreach (Tester tester in testers)
            {
                AddNode(tree, tester);
            }
        }

        public static UltraTreeNode AddNode(UltraTree tree, Tester tester)
        {
            // Looking up by key first means a tester already added, either directly or earlier as
            // another tester's parent, is reused rather than duplicated.
            UltraTreeNode node = tree.GetNodeByKey(TREE_NODE_ORGANISATION + tester.Id);

            if (node == null)
            {
                node = new UltraTreeNode();
                node.Key = TREE_NODE_ORGANISATION + tester.Id;
                node.Text = tester.Name;
                node.Tag = tester;

                if (tester.Parent != null)
                {
                    // Recursion adds any missing ancestors first, so testers can arrive in any
                    // order relative to their parents.
                    AddNode(tree, tester.Parent).Nodes.Add(node);
                }
                else
                {
                    tree.Nodes.Add(node);
                }
            }

            return node;
        }

        #endregion
    }
}
