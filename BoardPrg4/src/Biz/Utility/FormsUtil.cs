/*
 * Keeps forms visible on a screen, and saves and restores the view state of WinForms controls as
 * comma-separated strings. Screen checks use the form's center point: getScreen looks for a screen
 * whose working area contains it, and checkOnScreen moves the form when none does. When a main
 * form on another screen is given, checkOnScreen also centers the form on it. getTreeViewInfos and
 * setTreeViewInfos share a string of the selected node's name followed by the name paths of
 * expanded nodes, and the two DataGridView methods share the current cell's row and column
 * followed by each column width. Both setters skip parts of the string that no longer match the
 * control instead of failing.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    public class FormsUtil
    {
        private const string TREEVIEW_SEP = ",";
        private const string DATAGRIDVIEW_SEP = ",";

        /*
         * https://stackoverflow.com/questions/360770/easy-check-that-a-form-is-visible-on-the-screen-in-c-sharp
         */
        public static void checkOnScreen(Form form, Form mainForm = null)
        {
            if (form == null)
            {
                Logger.LogError("form is null");
                return;
            }

            // A form whose center lies on no working area is restored to Normal state and then
            // moved to the top-left corner of the first screen's working area.
            if (getScreen(form) == null)
            {
                if (form.WindowState != FormWindowState.Normal)
                {
                    form.WindowState = FormWindowState.Normal;
                }
                if (Screen.AllScreens.Length > 0)
                {
                    form.Location = Screen.AllScreens[0].WorkingArea.Location;
                }
            }

            // check the center
            if (mainForm != null)
            {
                Screen formScreen = getScreen(form);
                Screen mainFormScreen = getScreen(mainForm);
                if (formScreen != mainFormScreen)
                {
                    Point mainFormCenter = getCenter(mainForm);
                    setCenter(form, mainFormCenter);
                }
            }
        }

        public static Screen getScreen(Form form)
        {
            if (form == null)
            {
                Logger.LogError("form is null");
                return null;
            }

            // Uses the working area and returns the first screen in AllScreens order that contains
            // the center; null means the center lies on no screen.
            Point formCenter = getCenter(form);
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(formCenter))
                {
                    return screen;
                }
            }
            return null;
        }

        public static Point getCenter(Form form)
        {
            // Uses integer division: an 801x600 form at (100,50) has its center at (500,350).
            int xCenter = (form.Size.Width / 2) + form.Location.X;
            int yCenter = (form.Size.Height / 2) + form.Location.Y;
            Point result = new Point(xCenter, yCenter);
            return result;
        }

        public static void setCenter(Form form, Point center)
        {
            // Inverse of getCenter: centering that 801x600 form on (500,350) puts its Location at
            // (100,50). Point is a struct, so the caller's value is not changed.
            center.X = center.X - (form.Size.Width / 2);
            center.Y = center.Y - (form.Size.Height / 2);
            form.Location = center;
        }

        /// <summary>
        /// Adds the Left and Top of each ancestor of control, then subtracts the form's own Left
        /// and Top. The form is one of those ancestors, so its position cancels out and the result
        /// is offset plus the positions of the containers between control and form. E.g. offset
        /// (5,5) on a control inside a panel at (10,20) that sits directly on the form gives
        /// (15,25). The control's own position is not added, and a control on no form gives (0,0).
        /// </summary>
        public static Point RelativeToForm(Point offset, Control control)
        {
            Form form = control.FindForm();
            if (form == null)
            {
                return new Point(0, 0);
            }

            for (Control currentParent = control.Parent; currentParent != null; currentParent = currentParent.Parent)
            {
                offset.X += currentParent.Left;
                offset.Y += currentParent.Top;
            }

            offset.X -= form.Left;
            offset.Y -= form.Top;
            return offset;
        }

        /// <summary>
        /// Builds "selected,path1,path2,...": the selected node's Name, or "-" when none is
        /// selected, then one '/'-joined Name path for each expanded node in depth-first order,
        /// e.g. "nodeB,root,root/child". A null tree gives "".
        /// </summary>
        public static string getTreeViewInfos(TreeView treeView)
        {
            StringBuilder expandedStatus = new StringBuilder();

            if (treeView != null)
            {
                if (treeView.SelectedNode == null)
                {
                    expandedStatus.Append("-");
                }
                else
                {
                    expandedStatus.Append(treeView.SelectedNode.Name);
                }
                foreach (TreeNode nodeLoop in treeView.Nodes)
                {
                    getNodeExpandedStatus(nodeLoop, expandedStatus);
                }
            }
            return expandedStatus.ToString();
        }

        #region private

        /*
         * https://stackoverflow.com/questions/8410980/how-to-save-and-restore-treeview-status-e-g-select-and-expandcollapse-nodes
         */
        private static void getNodeExpandedStatus(TreeNode node, StringBuilder expandedStatus)
        {
            // Children are visited even under a collapsed node, so an expanded node hidden by a
            // collapsed parent is still recorded.
            if (node.IsExpanded)
            {
                expandedStatus.Append(TREEVIEW_SEP);
                expandedStatus.Append(getNodeKeyPath(node));
            }
            foreach (TreeNode nodeLoop in node.Nodes)
            {
                getNodeExpandedStatus(nodeLoop, expandedStatus);
            }
        }

        /*
         * https://stackoverflow.com/questions/8062420/the-full-path-to-a-treenode
         */
        private static string getNodeKeyPath(TreeNode node)
        {
            if (node == null)
            {
                Logger.LogError("node is null");
                return "";
            }
            // Joins the Names from the root down; the format assumes names contain neither ',' nor
            // '/', since those are the token and path separators.
            string keyPath = node.Name;
            while (node.Parent != null)
            {
                node = node.Parent;
                keyPath = node.Name + "/" + keyPath;
            }
            return keyPath;
        }
        #endregion

        public static void setTreeViewInfos(TreeView treeView, string infos)
        {
            if (infos == null)
            {
                return;
            }
            if (treeView == null)
            {
                return;
            }

            // Token 0 is the selected node and tokens 1 onward are expanded-node paths. Each path
            // is walked level by level through Nodes by Name key; a path whose parent chain no
            // longer exists, or whose last node is missing, is skipped.
            string[] tokens = infos.Split(new[] { TREEVIEW_SEP }, StringSplitOptions.None);
            if (tokens.Length > 1)
            {
                for (int tokenCounter = 1; tokenCounter < tokens.Length; tokenCounter++)
                {
                    string nodePath = tokens[tokenCounter];
                    string[] nodeNames = nodePath.Split('/');
                    TreeNodeCollection nodesColl = treeView.Nodes;
                    for (int nodeCounter = 0; nodeCounter < nodeNames.Length - 1; nodeCounter++)
                    {
                        string nodeName = nodeNames[nodeCounter];
                        if (nodesColl.ContainsKey(nodeName))
                        {
                            nodesColl = nodesColl[nodeNames[nodeCounter]].Nodes;
                        }
                        else
                        {
                            nodesColl = null;
                            break;
                        }
                    }
                    if (nodesColl != null)
                    {
                        string actualName = nodeNames[nodeNames.Length - 1];
                        if (nodesColl.ContainsKey(actualName))
                        {
                            nodesColl[actualName].Expand();
                        }
                    }
                }
            }

            bool selectedNodeFound = false;
            if (infos.Length > 0)
            {
                // Searches every level by Name and selects the first match. "-" (unless a node has
                // that name), a name that no longer exists, or empty infos all fall through to
                // selecting the first root node.
                TreeNode[] selectedNodes = treeView.Nodes.Find(tokens[0], true);
                if (selectedNodes.Length > 0)
                {
                    treeView.SelectedNode = selectedNodes[0];
                    selectedNodeFound = true;
                }
            }
            if (!selectedNodeFound && treeView.Nodes.Count > 0)
            {
                treeView.SelectedNode = treeView.Nodes[0];
            }
        }

        /// <summary>
        /// Builds "row,col,w0,w1,..." from the current cell ("0,0" when there is none) and the
        /// Width of each column in Columns order, e.g. "3,1,100,75". A null grid gives "".
        /// </summary>
        public static string getDataGridViewInfos(DataGridView dataGridView)
        {
            StringBuilder expandedStatus = new StringBuilder();

            if (dataGridView != null)
            {
                string dataGridRow = "0";
                string dataGridCol = "0";
                DataGridViewCell selCell = dataGridView.CurrentCell;
                if (selCell != null)
                {
                    dataGridRow = selCell.RowIndex.ToString();
                    dataGridCol = selCell.ColumnIndex.ToString();
                }

                expandedStatus.Append(dataGridRow);
                expandedStatus.Append(DATAGRIDVIEW_SEP);
                expandedStatus.Append(dataGridCol);

                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    expandedStatus.Append(DATAGRIDVIEW_SEP);
                    expandedStatus.Append(column.Width.ToString());
                }
            }
            return expandedStatus.ToString();
        }

        public static void setDataGridViewInfos(DataGridView dataGridView, string infos)
        {
            if (infos == null)
            {
                return;
            }
            if (dataGridView == null)
            {
                return;
            }

            // Splits on TREEVIEW_SEP, which holds the same ',' as DATAGRIDVIEW_SEP used when
            // writing.
            string[] tokens = infos.Split(new[] { TREEVIEW_SEP }, StringSplitOptions.None);
            if (tokens.Length > 2)
            {
                // Widths are applied by position, with token 2 going to column 0 and so on. Tokens
                // beyond the column count are ignored. A token that does not convert, or a width
                // the column rejects, is logged and leaves that column's width as it was.
                for (int tokenCounter = 2; tokenCounter < tokens.Length; tokenCounter++)
                {
                    int colCounter = tokenCounter - 2;
                    if (colCounter >= dataGridView.Columns.Count)
                    {
                        break;
                    }
                    DataGridViewColumn column = dataGridView.Columns[colCounter];
                    int actWidth = column.Width;
                    try
                    {
                        actWidth = Convert.ToInt32(tokens[tokenCounter]);
                        column.Width = actWidth;
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e.Message);
                    }
                }
            }

            // A row or column index beyond the grid falls back to 0. A conversion failure, or a
            // cell that cannot become current, is logged and leaves the current cell unchanged.
            if (tokens.Length >= 2 && dataGridView.Rows.Count > 0)
            {
                int dataGridRow = 0;
                int dataGridCol = 0;
                try
                {
                    dataGridRow = Convert.ToInt32(tokens[0]);
                    dataGridCol = Convert.ToInt32(tokens[1]);

                    if (dataGridRow >= dataGridView.Rows.Count)
                    {
                        dataGridRow = 0;
                    }
                    if (dataGridCol >= dataGridView.Columns.Count)
                    {
                        dataGridCol = 0;
                    }
                    dataGridView.CurrentCell = dataGridView.Rows[dataGridRow].Cells[dataGridCol];
                }
                catch (Exception e)
                {
                    Logger.LogError(e.Message);
                }
            }
        }
    }
}
