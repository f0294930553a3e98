/*
 * Shows a modal password prompt and returns the button the user chose, plus the entered text.
 * execute builds a fresh form, restores its saved window layout, keeps it on screen relative to
 * the main form and shows it. It then reads the result stored by the button handlers, saves the
 * layout again and disposes the form. In numeric mode the text handler turns the field red and
 * disables OK until the text parses as an int.
 */
namespace BoardPrg4.UI {
    using BoardPrg4.Biz.Utility;
    using BoardPrg4.GenericBiz;
    using BoardPrg4.Properties;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class PasswordForm : Form {
        /// <summary>
        /// execute reads this field instead of ShowDialog's return value. It starts as Cancel, so
        /// closing the window without pressing a button counts as Cancel.
        /// </summary>
        private DialogResult locResult;
        private bool locNumeric;

        public PasswordForm() {
            locResult = DialogResult.Cancel;
            locNumeric = false;
            InitializeComponent();
        }

        public static DialogResult execute(Form mainForm, string title, bool showIgnore, bool isNumeric,
            out string password, SpecificSettings settings, Languages languages) {

            DialogResult retVal;

            var form = new PasswordForm();
            form.locNumeric = isNumeric;
            if (settings != null) {
                settings.loadWindowInfos(form);
            }
            FormsUtil.checkOnScreen(form, mainForm);
            if (languages != null) {
                languages.loadFormAndControlTexts(form);
            }
            // The title, the empty field and the Ignore visibility are set after the texts are
            // loaded, so these are the values shown.
            form.labelTitle.Text = title;
            form.textBoxPassword.Text = "";
            form.buttonIgnore.Visible = showIgnore;
            form.ShowDialog();
            retVal = form.locResult;
            if (retVal == DialogResult.OK) {
                // Only OK returns text, and it is trimmed: "  1234 " becomes "1234". Cancel and
                // Ignore both give "".
                password = form.textBoxPassword.Text.Trim();
            } else {
                password = "";
            }
            // Saved after the dialog, so a moved or resized prompt reopens where the user left it.
            if (settings != null) {
                settings.saveWindowInfos(form);
            }
            form.Close();
            form.Dispose();
            form = null;
            return retVal;
        }

        private void textBoxPassword_TextChanged(object sender, EventArgs e) {
            bool wrong = false;
            int value;

            if (locNumeric) {
                // Example: " 42 " passes after trimming, while "12a", "" and "99999999999" (beyond
                // the int range) fail. A failure turns the box red and disables OK. Outside
                // numeric mode OK is always enabled.
                if (!int.TryParse(textBoxPassword.Text.Trim(), out value)) {
                    wrong = true;
                }
            }
            if (wrong) {
                textBoxPassword.BackColor = Color.Red;
            } else {
                textBoxPassword.BackColor = SystemColors.Window;
            }
            buttonOk.Enabled = !wrong;
        }
        private void buttonOk_Click(object sender, EventArgs e) {
            locResult = DialogResult.OK;
            // Setting DialogResult ends the modal ShowDialog loop but keeps the controls alive, so
            // execute can still read the text box and save the window info; unlike Hide, it also
            // raises FormClosed, with which Mono enables again the forms the dialog disabled.
            DialogResult = locResult;
        }
        private void buttonCancel_Click(object sender, EventArgs e) {
            locResult = DialogResult.Cancel;
            DialogResult = locResult;
        }
        private void buttonIgnore_Click(object sender, EventArgs e) {
            locResult = DialogResult.Ignore;
            DialogResult = locResult;
        }
    }
}
