/*
 * Shows a modal tree of menus and lets the user pick a resource from it. execute builds the tree
 * through the recursive updateMenu, restores the saved window and expanded-branch state, and
 * preselects the current resource. It reads the choice after the dialog is hidden but before it is
 * disposed. Only nodes built from Res_Menu carry a resource in Tag, so only those nodes enable OK
 * and can be returned.
 */
using System;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    public partial class SelectResourceForm : Form
    {
        /// <summary>
        /// Set by the OK and Cancel handlers; stays false when the window is closed any other way.
        /// </summary>
        public Boolean result;

        private TreeNode locSelectedNode;

        public SelectResourceForm()
        {
            result = false;
            InitializeComponent();
        }

        /// <summary>
        /// Returns true when OK was pressed, but resource is replaced only if the selected node
        /// carries one, so on cancel or an empty selection it keeps its value.
        /// </summary>
        static public Boolean execute(Form mainForm, SpecificSettings settings, Languages languages, Menus reourcesMenu,
                                                  ref IResource resource)
        {
            SelectResourceForm dialog = new SelectResourceForm();

            if (settings != null) settings.loadWindowInfos(dialog);

            FormsUtil.checkOnScreen(dialog, null);

            if (languages != null) languages.loadFormAndControlTexts(dialog);

            // Redraw is held off while the tree is rebuilt, and expanded branches are restored
            // only after every node exists.
            dialog.treeViewResources.BeginUpdate();
            dialog.treeViewResources.Nodes.Clear();
            foreach (AMenu locMenu in reourcesMenu) dialog.updateMenu(dialog.treeViewResources.Nodes, locMenu);
            if (settings != null) settings.loadTreeViewExpanded(dialog.treeViewResources, null);
            dialog.treeViewResources.EndUpdate();

            if (resource != null)
            {
                // Find matches node Name, which only resource nodes get (their description());
                // with duplicates the first match wins.
                TreeNode[] nodes = dialog.treeViewResources.Nodes.Find(resource.description(), true);
                if (nodes.Length > 0) dialog.treeViewResources.SelectedNode = nodes[0];
            }

            dialog.ShowDialog();

            // The node selected when OK was pressed: under Mono the end of the modal loop clears the tree's selection.
            Boolean locResult = dialog.result;

            if (locResult)
            {
                TreeNode selectedNode = dialog.locSelectedNode;
                if ((selectedNode != null) && (selectedNode.Tag != null)) resource = (IResource)selectedNode.Tag;
            }

            if (settings != null)
            {
                settings.saveWindowInfos(dialog);
                settings.saveTreeViewExpanded(dialog.treeViewResources, null);
            }

            dialog.Close();
            dialog.Dispose();
            dialog = null;

            return locResult;
        }

        private void updateMenu(TreeNodeCollection nodes, AMenu newMenu)
        {
            TreeNode itemNode = nodes.Add(newMenu.localizedDescription);
            // Exact type test: a subclass of Res_Menu would become a plain branch without a Tag.
            if (newMenu.GetType().Equals(typeof(Res_Menu)))
            {
                Res_Menu resMenu = (Res_Menu)newMenu;
                itemNode.Tag = resMenu.underlyingItem;
                // A resource node shows description() instead of the localized text, and the same
                // value is its key for Find.
                itemNode.Name = resMenu.underlyingItem.description();
                itemNode.Text = itemNode.Name;
            }
            else itemNode.Text = newMenu.localizedDescription;
            foreach (AMenu childMenu in newMenu.childs) updateMenu(itemNode.Nodes, childMenu);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            result = true;
            locSelectedNode = treeViewResources.SelectedNode;
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            result = false;
            DialogResult = DialogResult.Cancel;
        }

        private void treeViewResources_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only resource nodes have a Tag, so OK is disabled on plain branches.
            buttonOk.Enabled = (e.Node.Tag != null);
        }
    }
}
