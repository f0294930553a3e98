/*
 * Modal dialog that shows the hardware identifier read-only and takes an activation code. The
 * static execute builds, positions and localises the dialog and fills in the identifier. After the
 * dialog closes, it passes the typed code to setCode only if OK accepted it, saves the window
 * layout and disposes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI.UserControls;


namespace BoardPrg4.UI {
	public class EnhancedFeatureForm : Form {
		private bool result;
		private EnhancedFeatures locFeatures;
		private MainForm locParent;
        private IContainer components = null;
        private Label labelHwCode;
        private TextBox textBoxHwCode;
        private Label labelActCode;
        private EnhancedTextBox textBoxActCode;
        private Button buttonOk;
        private Button buttonCancel;

        public EnhancedFeatureForm() {
			result = false;
			InitializeComponent();
		}

		public static bool execute(SpecificSettings settings, EnhancedFeatures features, MainForm parent, Languages languages) {
			EnhancedFeatureForm dlg = new EnhancedFeatureForm();
			if(settings != null) {
				settings.loadWindowInfos(dlg);
			}
			FormsUtil.checkOnScreen(dlg, parent);
			if(languages != null) {
				languages.loadFormAndControlTexts(dlg);
			}
			dlg.locFeatures = features;
			dlg.locParent = parent;
			dlg.textBoxHwCode.Text = features.hwId;
			// Blocks until the dialog closes; result stays false unless buttonOk_Click accepted
			// the code, so closing by Cancel, Escape or the title bar returns false.
			dlg.ShowDialog();
			bool ret = dlg.result;
			if(ret) {
				features.setCode(dlg.textBoxActCode.Text);
			}
			if(settings != null) {
				settings.saveWindowInfos(dlg);
			}
			dlg.locParent = null;
			dlg.locFeatures = null;
			dlg.Close();
			dlg.Dispose();
			dlg = null;
			return ret;
		}

		private void buttonOk_Click(object sender, EventArgs e) {
			// Input is trimmed and upper-cased before the check. On failure the parent shows an
			// error and no DialogResult is set, so the dialog stays open for another attempt.
			string code = textBoxActCode.Text.Trim().ToUpper();
			if(! locFeatures.checkCode(code)) {
				locParent.showResult("CodeNotValid", MessageBoxIcon.Error);
				return;
			}
			result = true;
			DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			result = false;
			DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EnhancedFeatureForm));
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.labelHwCode = new Label();
			this.textBoxHwCode = new TextBox();
			this.labelActCode = new Label();
			this.textBoxActCode = new EnhancedTextBox();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOk.Image = global::BoardPrg4.Properties.Resources.image_Ok;
			this.buttonOk.ImageAlign = ContentAlignment.TopCenter;
			this.buttonOk.Location = new Point(131, 140);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new Size(94, 53);
			this.buttonOk.TabIndex = 4;
			this.buttonOk.Tag = "buttonOk";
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
			this.buttonCancel.Location = new Point(231, 140);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(94, 53);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Tag = "buttonCancel";
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.TextAlign = ContentAlignment.BottomCenter;
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// labelHwCode
			// 
			this.labelHwCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelHwCode.Location = new Point(12, 9);
			this.labelHwCode.Name = "labelHwCode";
			this.labelHwCode.Size = new Size(313, 19);
			this.labelHwCode.TabIndex = 0;
			this.labelHwCode.Text = "labelHwCode";
			// 
			// textBoxHwCode
			// 
			this.textBoxHwCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxHwCode.BackColor = SystemColors.Control;
			this.textBoxHwCode.Enabled = false;
			this.textBoxHwCode.Location = new Point(15, 32);
			this.textBoxHwCode.Name = "textBoxHwCode";
			this.textBoxHwCode.Size = new Size(310, 20);
			this.textBoxHwCode.TabIndex = 1;
			// 
			// labelActCode
			// 
			this.labelActCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelActCode.Location = new Point(12, 66);
			this.labelActCode.Name = "labelActCode";
			this.labelActCode.Size = new Size(313, 19);
			this.labelActCode.TabIndex = 2;
			this.labelActCode.Text = "labelActCode";
			// 
			// textBoxActCode
			// 
			this.textBoxActCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxActCode.BackColor = SystemColors.Window;
			this.textBoxActCode.Location = new Point(15, 88);
			this.textBoxActCode.Name = "textBoxActCode";
			this.textBoxActCode.Size = new Size(310, 20);
			this.textBoxActCode.TabIndex = 3;
			// 
			// EnhancedFeatureForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(337, 205);
			this.Controls.Add(this.textBoxActCode);
			this.Controls.Add(this.labelActCode);
			this.Controls.Add(this.textBoxHwCode);
			this.Controls.Add(this.labelHwCode);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "EnhancedFeatureForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "EnhancedFeatureForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
