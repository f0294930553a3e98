/*
 * Modal notice shown after the background update check copied new files into place: it lists the
 * names of the updated files, one per line, and closes with OK. execute builds the form, restores
 * its saved window layout, keeps it on screen relative to the main form, shows it, then saves the
 * layout again and disposes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    /// <summary>
    /// Only execute creates it, because the constructor is private.
    /// </summary>
    public class UpdatedFilesForm : Form
    {
        private IContainer components = null;
        private Label labelMessage;
        private ListBox listBoxFiles;
        private Button buttonOk;

        private UpdatedFilesForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The saved window layout is loaded before checkOnScreen, so a restored position is still
        /// brought back on screen. A null settings, languages or list is skipped.
        /// </summary>
        public static void execute(MainForm mainForm, SpecificSettings settings, Languages languages, List<string> updatedFiles)
        {
            UpdatedFilesForm dlg = new UpdatedFilesForm();
            if (settings != null)
            {
                settings.loadWindowInfos(dlg);
            }
            FormsUtil.checkOnScreen(dlg, mainForm);
            if (languages != null)
            {
                languages.loadFormAndControlTexts(dlg);
            }
            if (updatedFiles != null)
            {
                foreach (string fileName in updatedFiles)
                {
                    // Null names are skipped, since adding a null item to ListBox.Items throws.
                    if (fileName == null) continue;
                    dlg.listBoxFiles.Items.Add(fileName);
                }
            }
            // Focus starts on OK, so Enter closes the notice at once.
            dlg.ActiveControl = dlg.buttonOk;
            // Blocks until OK or Esc ends the modal loop. Esc works because CancelButton is also
            // buttonOk.
            dlg.ShowDialog();
            // Saved after the dialog closes, so a move or resize the user made is kept.
            if (settings != null)
            {
                settings.saveWindowInfos(dlg);
            }
            dlg.Close();
            dlg.Dispose();
            dlg = null;
        }

        /// <summary>
        /// The button's DialogResult already ends ShowDialog, and Hide ends it too.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            Hide();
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
        /// StartPosition is Manual, so the position comes only from the loaded window info and
        /// checkOnScreen. The placeholder texts equal the control names and stay so when no
        /// Languages is given.
        /// </summary>
        private void InitializeComponent()
        {
            labelMessage = new Label();
            listBoxFiles = new ListBox();
            buttonOk = new Button();
            SuspendLayout();
            //
            // labelMessage
            //
            labelMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelMessage.Location = new Point(12, 9);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new Size(416, 36);
            labelMessage.TabIndex = 0;
            labelMessage.Text = "labelMessage";
            //
            // listBoxFiles
            //
            listBoxFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listBoxFiles.HorizontalScrollbar = true;
            listBoxFiles.IntegralHeight = false;
            listBoxFiles.Location = new Point(12, 48);
            listBoxFiles.Name = "listBoxFiles";
            listBoxFiles.SelectionMode = SelectionMode.One;
            listBoxFiles.Size = new Size(416, 200);
            listBoxFiles.TabIndex = 1;
            //
            // buttonOk
            //
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(340, 258);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(88, 30);
            buttonOk.TabIndex = 2;
            buttonOk.Text = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            //
            // UpdatedFilesForm
            //
            AcceptButton = buttonOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonOk;
            ClientSize = new Size(440, 300);
            Controls.Add(labelMessage);
            Controls.Add(listBoxFiles);
            Controls.Add(buttonOk);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(300, 200);
            Name = "UpdatedFilesForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "UpdatedFilesForm";
            ResumeLayout(false);
        }
    }
}
