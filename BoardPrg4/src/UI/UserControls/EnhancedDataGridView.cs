/*
 * A grid that can give back its current cell across a rebuild of its rows: saveSelectedCell takes
 * the row and column of the current cell (-1 when there is none), restoreSelectedCell makes that
 * cell current again, kept inside the rows and columns there are now.
 */
using System;
using System.Windows.Forms;

namespace BoardPrg4.UI.UserControls
{
    public class EnhancedDataGridView : DataGridView
    {
        /// <summary>
        /// with EditProgrammatically no edit of the grid's own begins: Mono's grid begins one on a click on the current
        /// cell or a key, whatever the mode, and its text box then keeps the keyboard from the parameter's editor
        /// </summary>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = EditMode == DataGridViewEditMode.EditProgrammatically;
            base.OnCellBeginEdit(e);
        }

        public void saveSelectedCell(out int row, out int column)
        {
            row = CurrentCell == null ? -1 : CurrentCell.RowIndex;
            column = CurrentCell == null ? -1 : CurrentCell.ColumnIndex;
        }

        public void restoreSelectedCell(int row, int column)
        {
            if (row < 0 || RowCount == 0 || ColumnCount == 0)
                return;
            row = Math.Min(row, RowCount - 1);
            column = Math.Min(Math.Max(column, 0), ColumnCount - 1);
            // the first visible cell of the row, from the column on
            for (int c = column; c < ColumnCount; c++)
            {
                if (Columns[c].Visible && Rows[row].Visible)
                {
                    CurrentCell = this[c, row];
                    return;
                }
            }
        }
    }
}
