/*
 * Modal dialog for editing a job's number and notes. The constructor is private, so the static
 * execute is the only way to open it. It positions and localises the dialog, pre-fills both fields
 * from the given job information and writes the edited values back only when OK closed it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class JobInfoForm : Form {
		private bool result;
        private IContainer components = null;
        private Label labelJobNumber;
        private TextBox textBoxJobNumber;
        private Label labelJobNotes;
        private TextBox textBoxJobNotes;
        private Button buttonOk;
        private Button buttonCancel;

        private JobInfoForm() {
			result = false;
			InitializeComponent();
		}

		public static bool execute(Form mainForm, SpecificSettings settings, Languages languages, JobSingleInformation jobInfos) {
			// Without job information no dialog is shown and false is returned.
			if(jobInfos == null) {
				Logger.LogError("jobInfos is null");
				return false;
			}
			JobInfoForm dlg = new JobInfoForm();
			if(settings != null) {
				settings.loadWindowInfos(dlg);
			}
			FormsUtil.checkOnScreen(dlg, mainForm);
			if(languages != null) {
				languages.loadFormAndControlTexts(dlg);
			}
			dlg.textBoxJobNumber.Text = jobInfos.number;
			dlg.textBoxJobNotes.Text = jobInfos.notes;
			dlg.ShowDialog();
			bool ret = dlg.result;
			if(ret) {
				jobInfos.number = dlg.textBoxJobNumber.Text.Trim();
				// The notes box is multi-line, so after trimming each CRLF is replaced with a
				// space and the notes are stored as one line.
				jobInfos.notes = dlg.textBoxJobNotes.Text.Trim().Replace("\r\n", " ");
			}
			if(settings != null) {
				settings.saveWindowInfos(dlg);
			}
			dlg.Close();
			dlg.Dispose();
			dlg = null;
			return ret;
		}

		/// <summary>
		/// buttonOk also carries DialogResult.OK from the designer, so a click always closes the
		/// dialog; this handler only records the result.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e) {
			result = true;
			DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			result = false;
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Disposes the designer components container when disposing is true, then lets the base
		/// form release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(JobInfoForm));
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.labelJobNumber = new Label();
			this.textBoxJobNumber = new TextBox();
			this.labelJobNotes = new Label();
			this.textBoxJobNotes = new TextBox();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Image = global::BoardPrg4.Properties.Resources.image_Ok;
			this.buttonOk.ImageAlign = ContentAlignment.TopCenter;
			this.buttonOk.Location = new Point(294, 243);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new Size(88, 54);
			this.buttonOk.TabIndex = 4;
			this.buttonOk.Text = "buttonOk";
			this.buttonOk.TextAlign = ContentAlignment.BottomCenter;
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Image = global::BoardPrg4.Properties.Resources.image_Cancel;
			this.buttonCancel.ImageAlign = ContentAlignment.TopCenter;
			this.buttonCancel.Location = new Point(388, 243);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(88, 54);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.TextAlign = ContentAlignment.BottomCenter;
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// labelJobNumber
			// 
			this.labelJobNumber.Location = new Point(12, 9);
			this.labelJobNumber.Name = "labelJobNumber";
			this.labelJobNumber.Size = new Size(126, 23);
			this.labelJobNumber.TabIndex = 0;
			this.labelJobNumber.Tag = "";
			this.labelJobNumber.Text = "labelJobNumber";
			this.labelJobNumber.TextAlign = ContentAlignment.MiddleRight;
			// 
			// textBoxJobNumber
			// 
			this.textBoxJobNumber.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxJobNumber.BackColor = SystemColors.Window;
			this.textBoxJobNumber.Location = new Point(144, 11);
			this.textBoxJobNumber.Name = "textBoxJobNumber";
			this.textBoxJobNumber.Size = new Size(332, 20);
			this.textBoxJobNumber.TabIndex = 1;
			// 
			// labelJobNotes
			// 
			this.labelJobNotes.Location = new Point(12, 35);
			this.labelJobNotes.Name = "labelJobNotes";
			this.labelJobNotes.Size = new Size(126, 23);
			this.labelJobNotes.TabIndex = 2;
			this.labelJobNotes.Tag = "";
			this.labelJobNotes.Text = "labelJobNotes";
			this.labelJobNotes.TextAlign = ContentAlignment.MiddleRight;
			// 
			// textBoxJobNotes
			// 
			this.textBoxJobNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxJobNotes.BackColor = SystemColors.Window;
			this.textBoxJobNotes.Location = new Point(144, 37);
			this.textBoxJobNotes.Multiline = true;
			this.textBoxJobNotes.Name = "textBoxJobNotes";
			this.textBoxJobNotes.Size = new Size(332, 200);
			this.textBoxJobNotes.TabIndex = 3;
			// 
			// JobInfoForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(488, 309);
			this.Controls.Add(this.labelJobNotes);
			this.Controls.Add(this.textBoxJobNotes);
			this.Controls.Add(this.labelJobNumber);
			this.Controls.Add(this.textBoxJobNumber);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "JobInfoForm";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "JobInfoForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
