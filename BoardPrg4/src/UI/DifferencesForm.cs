/*
 * Modal confirmation that lists what a write would change on the device: one row per
 * DataReadWriteDifference with its description, the value now on the device and the value on the
 * PC. The question text is the message of the given key in the DifferencesForm section, and the key
 * is also the user-data setting that remembers the answer, the same way MainForm.askConfirm does:
 * with "Do not ask again" ticked, a Yes is stored and the next call returns Yes without showing the
 * form, until the choices are cleared (they are reset to -1). execute returns Yes to write the
 * differences and No otherwise; closing the window counts as No.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    /// <summary>
    /// Builds, fills and shows the form modally from the static execute, then reads the answer from
    /// locResult, which only the two button handlers change. Stored settings are read before the
    /// form is created and written after ShowDialog returns. Window placement is loaded before the
    /// texts and saved before the form is disposed.
    /// </summary>
    public class DifferencesForm : Form
    {
        /// <summary>
        /// execute reads this field; it starts as No, so closing the window counts as No.
        /// </summary>
        private DialogResult locResult;

        private IContainer components = null;
        private Label labelQuestion;
        private DataGridView dataGridViewDifferences;
        private DataGridViewTextBoxColumn columnDescription;
        private DataGridViewTextBoxColumn columnCurrentValue;
        private DataGridViewTextBoxColumn columnNewValue;
        private CheckBox checkBoxDontAskAgain;
        private Button buttonYes;
        private Button buttonNo;

        /// <summary>
        /// Private, so instances come only from execute; locResult is set before the controls
        /// exist.
        /// </summary>
        private DifferencesForm()
        {
            locResult = DialogResult.No;
            InitializeComponent();
        }

        /// <summary>
        /// Any argument may be null: without key or settings nothing is remembered, without
        /// languages the designer texts stay, and without differences the grid is empty.
        /// </summary>
        public static DialogResult execute(string key, MainForm mainForm, SpecificSettings settings, Languages languages,
            ListWithClose<DataReadWriteDifference> differences)
        {
            // A remembered Yes skips the form. -1 (or anything else) means ask.
            if (key != null && settings != null)
            {
                // A stored " 6 " trims to "6", which is (int)DialogResult.Yes, so the form is
                // skipped; the default "-1", a stored No or text that does not parse all show the
                // form.
                string storedResult = settings.getSetting(SpecificSettings.BaseElements.UserData, key, "-1").Trim();
                int value;
                if (int.TryParse(storedResult, out value) && value == (int)DialogResult.Yes)
                {
                    return DialogResult.Yes;
                }
            }

            DifferencesForm dlg = new DifferencesForm();
            if (settings != null)
            {
                settings.loadWindowInfos(dlg);
            }
            FormsUtil.checkOnScreen(dlg, mainForm);
            if (languages != null)
            {
                languages.loadFormAndControlTexts(dlg);
                if (key != null)
                {
                    string question = languages.getMessage("DifferencesForm", key);
                    // An empty message leaves the label with the text it had after
                    // loadFormAndControlTexts.
                    if (question.Length > 0)
                    {
                        dlg.labelQuestion.Text = question;
                    }
                }
            }
            // The box is offered only when there is a setting to store the answer in.
            dlg.checkBoxDontAskAgain.Visible = (key != null && settings != null);
            // Unchecked on every call, whatever was chosen last time.
            dlg.checkBoxDontAskAgain.Checked = false;

            if (differences != null)
            {
                foreach (DataReadWriteDifference difference in differences)
                {
                    dlg.dataGridViewDifferences.Rows.Add(difference.description, difference.currentValue, difference.newValue);
                }
            }
            if (dlg.dataGridViewDifferences.Rows.Count > 0)
            {
                // Guarded because Rows[0] does not exist for an empty list; the first row becomes
                // current so the grid opens at its top.
                dlg.dataGridViewDifferences.CurrentCell = dlg.dataGridViewDifferences.Rows[0].Cells[0];
            }
            dlg.ActiveControl = dlg.buttonYes;

            // The return value of ShowDialog is ignored and locResult decides, so Esc (which
            // clicks buttonNo through CancelButton) and the close box both give No.
            dlg.ShowDialog();
            DialogResult ret = dlg.locResult;

            // Only a Yes is ever stored, so after a No the form is shown again next time.
            if (ret == DialogResult.Yes && dlg.checkBoxDontAskAgain.Visible && dlg.checkBoxDontAskAgain.Checked)
            {
                settings.setSetting(SpecificSettings.BaseElements.UserData, key, ((int)DialogResult.Yes).ToString());
            }
            if (settings != null)
            {
                settings.saveWindowInfos(dlg);
            }
            // A form shown with ShowDialog is not disposed when it closes, so Dispose releases it
            // here, after every value was read from it.
            dlg.Close();
            dlg.Dispose();
            dlg = null;
            return ret;
        }

        /// <summary>
        /// locResult is set first because execute reads it; assigning DialogResult then ends
        /// ShowDialog.
        /// </summary>
        private void buttonYes_Click(object sender, EventArgs e)
        {
            locResult = DialogResult.Yes;
            DialogResult = locResult;
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            locResult = DialogResult.No;
            DialogResult = locResult;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only with single full-row selection. Enter and Esc map to Yes and No
        /// through AcceptButton and CancelButton. The manual start position keeps the placement set
        /// by loadWindowInfos and checkOnScreen.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            labelQuestion = new Label();
            dataGridViewDifferences = new DataGridView();
            columnDescription = new DataGridViewTextBoxColumn();
            columnCurrentValue = new DataGridViewTextBoxColumn();
            columnNewValue = new DataGridViewTextBoxColumn();
            checkBoxDontAskAgain = new CheckBox();
            buttonYes = new Button();
            buttonNo = new Button();
            ((ISupportInitialize)dataGridViewDifferences).BeginInit();
            SuspendLayout();
            //
            // labelQuestion
            //
            labelQuestion.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelQuestion.Location = new Point(12, 9);
            labelQuestion.Name = "labelQuestion";
            labelQuestion.Size = new Size(596, 36);
            labelQuestion.TabIndex = 0;
            labelQuestion.Text = "labelQuestion";
            //
            // dataGridViewDifferences
            //
            dataGridViewDifferences.AllowUserToAddRows = false;
            dataGridViewDifferences.AllowUserToDeleteRows = false;
            dataGridViewDifferences.AllowUserToResizeRows = false;
            dataGridViewDifferences.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridViewDifferences.BackgroundColor = SystemColors.Control;
            columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            columnHeadersCellStyle.BackColor = SystemColors.Control;
            columnHeadersCellStyle.ForeColor = SystemColors.ControlText;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridViewDifferences.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            dataGridViewDifferences.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewDifferences.Columns.AddRange(new DataGridViewColumn[] {
                columnDescription,
                columnCurrentValue,
                columnNewValue});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.InactiveCaption;
            defaultCellStyle.SelectionForeColor = SystemColors.InactiveCaptionText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            dataGridViewDifferences.DefaultCellStyle = defaultCellStyle;
            dataGridViewDifferences.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridViewDifferences.EnableHeadersVisualStyles = false;
            dataGridViewDifferences.Location = new Point(12, 48);
            dataGridViewDifferences.MultiSelect = false;
            dataGridViewDifferences.Name = "dataGridViewDifferences";
            dataGridViewDifferences.ReadOnly = true;
            dataGridViewDifferences.RowHeadersVisible = false;
            dataGridViewDifferences.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewDifferences.Size = new Size(596, 300);
            dataGridViewDifferences.TabIndex = 1;
            //
            // columnDescription
            //
            columnDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            columnDescription.FillWeight = 200F;
            columnDescription.HeaderText = "Description";
            columnDescription.Name = "Description";
            columnDescription.ReadOnly = true;
            columnDescription.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // columnCurrentValue
            //
            columnCurrentValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            columnCurrentValue.HeaderText = "CurrentValue";
            columnCurrentValue.Name = "CurrentValue";
            columnCurrentValue.ReadOnly = true;
            columnCurrentValue.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // columnNewValue
            //
            columnNewValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            columnNewValue.HeaderText = "NewValue";
            columnNewValue.Name = "NewValue";
            columnNewValue.ReadOnly = true;
            columnNewValue.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // checkBoxDontAskAgain
            //
            checkBoxDontAskAgain.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxDontAskAgain.Location = new Point(12, 362);
            checkBoxDontAskAgain.Name = "checkBoxDontAskAgain";
            checkBoxDontAskAgain.Size = new Size(380, 24);
            checkBoxDontAskAgain.TabIndex = 2;
            checkBoxDontAskAgain.Text = "checkBoxDontAskAgain";
            checkBoxDontAskAgain.UseVisualStyleBackColor = true;
            //
            // buttonYes
            //
            buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonYes.DialogResult = DialogResult.Yes;
            buttonYes.Location = new Point(426, 358);
            buttonYes.Name = "buttonYes";
            buttonYes.Size = new Size(88, 30);
            buttonYes.TabIndex = 3;
            buttonYes.Text = "buttonYes";
            buttonYes.UseVisualStyleBackColor = true;
            buttonYes.Click += new EventHandler(buttonYes_Click);
            //
            // buttonNo
            //
            buttonNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonNo.DialogResult = DialogResult.No;
            buttonNo.Location = new Point(520, 358);
            buttonNo.Name = "buttonNo";
            buttonNo.Size = new Size(88, 30);
            buttonNo.TabIndex = 4;
            buttonNo.Text = "buttonNo";
            buttonNo.UseVisualStyleBackColor = true;
            buttonNo.Click += new EventHandler(buttonNo_Click);
            //
            // DifferencesForm
            //
            AcceptButton = buttonYes;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonNo;
            ClientSize = new Size(620, 400);
            Controls.Add(labelQuestion);
            Controls.Add(dataGridViewDifferences);
            Controls.Add(checkBoxDontAskAgain);
            Controls.Add(buttonYes);
            Controls.Add(buttonNo);
            MinimizeBox = false;
            MinimumSize = new Size(400, 250);
            Name = "DifferencesForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "DifferencesForm";
            ((ISupportInitialize)dataGridViewDifferences).EndInit();
            ResumeLayout(false);
        }
    }
}
