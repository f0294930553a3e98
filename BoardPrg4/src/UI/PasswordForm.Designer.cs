namespace BoardPrg4.UI {
    using BoardPrg4.Properties;
    using BoardPrg4.UI.UserControls;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    partial class PasswordForm {
        private IContainer components = null;
        private Button buttonOk;
        private Button buttonCancel;
        private PictureBox pictureBox1;
        private Label labelPassword;
        private EnhancedTextBox textBoxPassword;
        private Label labelTitle;
        private Button buttonIgnore;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(PasswordForm));
            labelPassword = new Label();
            labelTitle = new Label();
            buttonOk = new Button();
            buttonCancel = new Button();
            pictureBox1 = new PictureBox();
            textBoxPassword = new EnhancedTextBox();
            buttonIgnore = new Button();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            //
            // labelPassword
            //
            labelPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelPassword.BackColor = SystemColors.Control;
            labelPassword.Location = new Point(12, 45);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new Size(184, 20);
            labelPassword.TabIndex = 1;
            labelPassword.Text = "labelPassword";
            labelPassword.TextAlign = ContentAlignment.MiddleRight;
            //
            // labelTitle
            //
            labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelTitle.Location = new Point(45, 13);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new Size(262, 46);
            labelTitle.TabIndex = 0;
            labelTitle.Text = "labelTitle";
            //
            // buttonOk
            //
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Image = Resources.image_Ok;
            buttonOk.ImageAlign = ContentAlignment.TopCenter;
            buttonOk.Location = new Point(125, 81);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(88, 54);
            buttonOk.TabIndex = 3;
            buttonOk.Text = "buttonOk";
            buttonOk.TextAlign = ContentAlignment.BottomCenter;
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new System.EventHandler(buttonOk_Click);
            //
            // buttonCancel
            //
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Image = Resources.image_Cancel;
            buttonCancel.ImageAlign = ContentAlignment.TopCenter;
            buttonCancel.Location = new Point(219, 81);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(88, 54);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "buttonCancel";
            buttonCancel.TextAlign = ContentAlignment.BottomCenter;
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            //
            // pictureBox1
            //
            pictureBox1.Image = Resources.image_lock;
            pictureBox1.Location = new Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(24, 24);
            pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 8;
            pictureBox1.TabStop = false;
            //
            // textBoxPassword
            //
            textBoxPassword.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            textBoxPassword.Location = new Point(202, 45);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.PasswordChar = '*';
            textBoxPassword.Size = new Size(105, 20);
            textBoxPassword.TabIndex = 2;
            textBoxPassword.TextChanged += new System.EventHandler(textBoxPassword_TextChanged);
            //
            // buttonIgnore
            //
            buttonIgnore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonIgnore.DialogResult = DialogResult.OK;
            buttonIgnore.Image = Resources.image_Ignore;
            buttonIgnore.ImageAlign = ContentAlignment.TopCenter;
            buttonIgnore.Location = new Point(31, 81);
            buttonIgnore.Name = "buttonIgnore";
            buttonIgnore.Size = new Size(88, 54);
            buttonIgnore.TabIndex = 9;
            buttonIgnore.Text = "buttonIgnore";
            buttonIgnore.TextAlign = ContentAlignment.BottomCenter;
            buttonIgnore.UseVisualStyleBackColor = true;
            buttonIgnore.Visible = false;
            buttonIgnore.Click += new System.EventHandler(buttonIgnore_Click);
            //
            // PasswordForm
            //
            AcceptButton = buttonOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(319, 147);
            Controls.Add(buttonIgnore);
            Controls.Add(textBoxPassword);
            Controls.Add(labelPassword);
            Controls.Add(pictureBox1);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            Controls.Add(labelTitle);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PasswordForm";
            StartPosition = FormStartPosition.Manual;
            Text = "PasswordForm";
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
