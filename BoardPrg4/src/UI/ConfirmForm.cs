/*
 * A message box for the main form's confirmations: the caption, the message with a question icon,
 * the buttons of a MessageBoxButtons value and, when asked for, a "remember my choice" check box.
 * execute returns the button pressed, like MessageBox.Show, and reports the check box state in
 * saveResult; the caller stores the answer (MainForm.askConfirm). The form is sized to the message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class ConfirmForm : Form {
		/// <summary>
		/// Pixels between the form's edge and its controls and between rows; the icon at x 12, its
		/// 32 width and this margin put the message at x 56.
		/// </summary>
		private const int MARGIN = 12;
		private const int BUTTON_GAP = 6;
		private const int MESSAGE_MAX_WIDTH = 480;
		/// <summary>
		/// The message area is never narrower than this, even for a short text.
		/// </summary>
		private const int MESSAGE_MIN_WIDTH = 250;

		/// <summary>
		/// The button handlers store their DialogResult here; closing the window otherwise keeps
		/// the value execute sets for that set of buttons.
		/// </summary>
		private DialogResult locResult;

		private IContainer components = null;
		private PictureBox pictureBoxIcon;
		private Label labelMessage;
		private CheckBox checkBoxRemember;
		private Button buttonOk;
		private Button buttonCancel;
		private Button buttonYes;
		private Button buttonNo;
		private Button buttonAbort;
		private Button buttonRetry;
		private Button buttonIgnore;

		private ConfirmForm() {
			// Kept if execute gets a buttons value that none of its cases handles.
			locResult = DialogResult.Cancel;
			InitializeComponent();
		}

		/// <summary>
		/// saveResult is always overwritten, and is false whenever showCheck is false.
		/// </summary>
		public static DialogResult execute(MainForm mainForm, string caption, string msg, MessageBoxButtons buttons,
			bool showCheck, ref bool saveResult, SpecificSettings settings, Languages languages) {

			ConfirmForm dlg = new ConfirmForm();
			if (languages != null) {
				languages.loadFormAndControlTexts(dlg);
			}
			// caption and message are set after the texts, so they are the ones shown
			dlg.Text = (caption != null) ? caption : "";
			dlg.labelMessage.Text = (msg != null) ? msg : "";
			dlg.checkBoxRemember.Visible = showCheck;
			dlg.checkBoxRemember.Checked = false;

			// buttons, in MessageBox order; the first is the default one
			List<Button> shown = new List<Button>();
			// Each case sets locResult to what execute returns when the window closes without a
			// button click; where a CancelButton is set, Escape clicks that button.
			switch (buttons) {
				case MessageBoxButtons.OK:
					shown.Add(dlg.buttonOk);
					dlg.locResult = DialogResult.OK;
					// With OK alone, Escape also presses OK, so every way out returns OK.
					dlg.CancelButton = dlg.buttonOk;
					break;
				case MessageBoxButtons.OKCancel:
					shown.Add(dlg.buttonOk);
					shown.Add(dlg.buttonCancel);
					dlg.locResult = DialogResult.Cancel;
					dlg.CancelButton = dlg.buttonCancel;
					break;
				case MessageBoxButtons.AbortRetryIgnore:
					shown.Add(dlg.buttonAbort);
					shown.Add(dlg.buttonRetry);
					shown.Add(dlg.buttonIgnore);
					// like MessageBox: no way out but the buttons
					dlg.ControlBox = false;
					dlg.locResult = DialogResult.Abort;
					break;
				case MessageBoxButtons.YesNoCancel:
					shown.Add(dlg.buttonYes);
					shown.Add(dlg.buttonNo);
					shown.Add(dlg.buttonCancel);
					dlg.locResult = DialogResult.Cancel;
					dlg.CancelButton = dlg.buttonCancel;
					break;
				case MessageBoxButtons.YesNo:
					shown.Add(dlg.buttonYes);
					shown.Add(dlg.buttonNo);
					// As with AbortRetryIgnore there is no CancelButton and no control box; a
					// close by other means returns No.
					dlg.ControlBox = false;
					dlg.locResult = DialogResult.No;
					break;
				case MessageBoxButtons.RetryCancel:
					shown.Add(dlg.buttonRetry);
					shown.Add(dlg.buttonCancel);
					dlg.locResult = DialogResult.Cancel;
					dlg.CancelButton = dlg.buttonCancel;
					break;
			}
			// All seven buttons stay on the form; those not chosen are only hidden, and
			// arrangeControls places just the shown ones.
			foreach (Button button in new Button[] { dlg.buttonOk, dlg.buttonCancel, dlg.buttonYes, dlg.buttonNo,
				dlg.buttonAbort, dlg.buttonRetry, dlg.buttonIgnore }) {
				button.Visible = shown.Contains(button);
			}
			if (shown.Count > 0) {
				// Enter presses the first shown button.
				dlg.AcceptButton = shown[0];
			}
			// Runs after the texts are set, since it measures labelMessage.Text and the button
			// widths.
			dlg.arrangeControls(shown, showCheck);

			// only the position is restored: the form is not sizable
			if (settings != null) {
				settings.loadWindowInfos(dlg);
			}
			FormsUtil.checkOnScreen(dlg, mainForm);
			if (shown.Count > 0) {
				dlg.ActiveControl = shown[0];
			}

			dlg.ShowDialog();
			// locResult, not ShowDialog's return value, is the answer, so a close without a click
			// gives the default chosen per case.
			DialogResult ret = dlg.locResult;
			saveResult = showCheck && dlg.checkBoxRemember.Checked;

			if (settings != null) {
				settings.saveWindowInfos(dlg);
			}
			dlg.Close();
			dlg.Dispose();
			dlg = null;
			return ret;
		}

		/// <summary>
		/// Places the icon, the message (wrapped at MESSAGE_MAX_WIDTH), the check box and the shown
		/// buttons, right aligned, and sizes the form around them.
		/// </summary>
		private void arrangeControls(List<Button> shown, bool showCheck) {
			// Total width of the shown buttons with one gap between each two: three 88-wide
			// buttons give 3 × 94 − 6 = 276.
			int buttonsWidth = 0;
			foreach (Button button in shown) {
				buttonsWidth += button.Width + BUTTON_GAP;
			}
			buttonsWidth -= BUTTON_GAP;

			int textLeft = pictureBoxIcon.Right + MARGIN;
			Size textSize = TextRenderer.MeasureText(labelMessage.Text, labelMessage.Font,
				new Size(MESSAGE_MAX_WIDTH, 0), TextFormatFlags.WordBreak);
			// a little room, so that the label does not wrap where the measure did not
			textSize.Width += 6;
			// The widest of the measured text, the minimum width and the room the buttons need
			// beyond the icon column: a short message with three buttons gives max(w, 250, 276 −
			// 44 = 232) = 250 whenever the measured w is at most 250.
			int textWidth = Math.Max(Math.Max(textSize.Width, MESSAGE_MIN_WIDTH), buttonsWidth - (textLeft - MARGIN));
			labelMessage.Location = new Point(textLeft, MARGIN);
			// At least as tall as the icon, so a one-line message sits centred beside it.
			labelMessage.Size = new Size(textWidth, Math.Max(textSize.Height, pictureBoxIcon.Height));

			int top = Math.Max(labelMessage.Bottom, pictureBoxIcon.Bottom) + MARGIN;
			// (Visible reads false until the form is shown, hence the flag)
			if (showCheck) {
				checkBoxRemember.Location = new Point(textLeft, top);
				Size checkSize = checkBoxRemember.GetPreferredSize(Size.Empty);
				checkBoxRemember.Size = checkSize;
				// A check box text wider than the message widens the form and moves the buttons
				// right.
				textWidth = Math.Max(textWidth, checkSize.Width);
				top = checkBoxRemember.Bottom + MARGIN;
			}

			int clientWidth = textLeft + textWidth + MARGIN;
			// Buttons are right aligned: continuing the example, clientWidth 56 + 250 + 12 = 318
			// puts the first button at 318 − 12 − 276 = 30 and the last one's right edge at 306.
			int left = clientWidth - MARGIN - buttonsWidth;
			int buttonsHeight = 0;
			foreach (Button button in shown) {
				button.Location = new Point(left, top);
				left += button.Width + BUTTON_GAP;
				buttonsHeight = Math.Max(buttonsHeight, button.Height);
			}
			// The height ends one margin below the tallest button: a one-line message without
			// check box gives top 44 + 12 = 56 and height 56 + 54 + 12 = 122.
			ClientSize = new Size(clientWidth, top + buttonsHeight + MARGIN);
		}

		/// <summary>
		/// Setting the form's DialogResult closes the modal dialog; the buttons carry no
		/// DialogResult of their own, so each handler does it.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e) {
			locResult = DialogResult.OK;
			DialogResult = locResult;
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			locResult = DialogResult.Cancel;
			DialogResult = locResult;
		}

		private void buttonYes_Click(object sender, EventArgs e) {
			locResult = DialogResult.Yes;
			DialogResult = locResult;
		}

		private void buttonNo_Click(object sender, EventArgs e) {
			locResult = DialogResult.No;
			DialogResult = locResult;
		}

		private void buttonAbort_Click(object sender, EventArgs e) {
			locResult = DialogResult.Abort;
			DialogResult = locResult;
		}

		private void buttonRetry_Click(object sender, EventArgs e) {
			locResult = DialogResult.Retry;
			DialogResult = locResult;
		}

		private void buttonIgnore_Click(object sender, EventArgs e) {
			locResult = DialogResult.Ignore;
			DialogResult = locResult;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Image above the text on an 88 × 54 button; arrangeControls later replaces the positions
		/// given in InitializeComponent.
		/// </summary>
		private static Button newButton(string name, string text, Image image, int tabIndex, EventHandler click) {
			Button button = new Button();
			button.Image = image;
			button.ImageAlign = ContentAlignment.TopCenter;
			button.Name = name;
			button.Size = new Size(88, 54);
			button.TabIndex = tabIndex;
			button.Text = text;
			button.TextAlign = ContentAlignment.BottomCenter;
			button.UseVisualStyleBackColor = true;
			button.Click += click;
			return button;
		}

		private void InitializeComponent() {
			this.pictureBoxIcon = new PictureBox();
			this.labelMessage = new Label();
			this.checkBoxRemember = new CheckBox();
			this.buttonOk = newButton("buttonOk", "OK", global::BoardPrg4.Properties.Resources.image_Ok, 2, new EventHandler(this.buttonOk_Click));
			this.buttonYes = newButton("buttonYes", "Yes", global::BoardPrg4.Properties.Resources.image_Ok, 3, new EventHandler(this.buttonYes_Click));
			this.buttonNo = newButton("buttonNo", "No", global::BoardPrg4.Properties.Resources.image_Cancel, 4, new EventHandler(this.buttonNo_Click));
			this.buttonAbort = newButton("buttonAbort", "Abort", global::BoardPrg4.Properties.Resources.image_Cancel, 5, new EventHandler(this.buttonAbort_Click));
			this.buttonRetry = newButton("buttonRetry", "Retry", global::BoardPrg4.Properties.Resources.image_Restore, 6, new EventHandler(this.buttonRetry_Click));
			this.buttonIgnore = newButton("buttonIgnore", "Ignore", global::BoardPrg4.Properties.Resources.image_Ignore, 7, new EventHandler(this.buttonIgnore_Click));
			this.buttonCancel = newButton("buttonCancel", "Cancel", global::BoardPrg4.Properties.Resources.image_Cancel, 8, new EventHandler(this.buttonCancel_Click));
			((ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxIcon
			// 
			this.pictureBoxIcon.Image = SystemIcons.Question.ToBitmap();
			this.pictureBoxIcon.Location = new Point(12, 12);
			this.pictureBoxIcon.Name = "pictureBoxIcon";
			this.pictureBoxIcon.Size = new Size(32, 32);
			this.pictureBoxIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureBoxIcon.TabIndex = 0;
			this.pictureBoxIcon.TabStop = false;
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new Point(56, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new Size(250, 32);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// checkBoxRemember
			// 
			this.checkBoxRemember.Location = new Point(56, 56);
			this.checkBoxRemember.Name = "checkBoxRemember";
			this.checkBoxRemember.Size = new Size(250, 17);
			this.checkBoxRemember.TabIndex = 1;
			this.checkBoxRemember.Text = "checkBoxRemember";
			this.checkBoxRemember.UseVisualStyleBackColor = true;
			// 
			// ConfirmForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(318, 150);
			this.Controls.Add(this.pictureBoxIcon);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.checkBoxRemember);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.buttonAbort);
			this.Controls.Add(this.buttonRetry);
			this.Controls.Add(this.buttonIgnore);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfirmForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "ConfirmForm";
			((ISupportInitialize)(this.pictureBoxIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
