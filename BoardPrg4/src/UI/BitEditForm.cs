/*
 * Modal editor for the value of a BitsParameter: one check box per bit, labelled with the bit
 * number and the parameter's localized bit text, and a hexadecimal box with the whole value. The
 * two stay in step: ticking a box rewrites the hex text and typing a valid hex value ticks the
 * boxes. Bits that the parameter hides (outside its bit mask, or labelled "-" when it has no mask)
 * get no box and keep their value. execute starts from the parameter's edit value; when the grid
 * opened the editor with a key ("{5}", "{A}"), that hex digit replaces the hex text, as typing into
 * a numeric cell does. On OK the value is written with setEditValue and execute returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    public class BitEditForm : Form
    {
        /// <summary>
        /// Set by the OK button; closing the window any other way leaves it false.
        /// </summary>
        private bool locResult;

        private BitsParameter locParameter;

        /// <summary>
        /// Value shown by the form, kept as an exact 64-bit number.
        /// </summary>
        private UInt64 locValue;

        /// <summary>
        /// Highest value that fits in the parameter's hex digits.
        /// </summary>
        private UInt64 locMaxValue;

        /// <summary>
        /// Non-zero while the code itself changes the boxes or the hex text, so the change handlers
        /// do not feed back into each other.
        /// </summary>
        private int locDisableUpdate;

        private List<CheckBox> locBitCheckBoxes;

        private IContainer components = null;
        private Label labelDescription;
        private Label labelValue;
        private TextBox textBoxValue;
        private GroupBox groupBoxBits;
        private Panel panelBits;
        private Button buttonOk;
        private Button buttonCancel;

        private BitEditForm()
        {
            locResult = false;
            locParameter = null;
            locValue = 0;
            locMaxValue = 0;
            locDisableUpdate = 0;
            locBitCheckBoxes = new List<CheckBox>();
            InitializeComponent();
        }

        /// <summary>
        /// value is the key that opened the editor: null (double click) or "" (Enter, F2) start from
        /// the edit value, "{x}" with a hex digit x starts with that digit typed into the hex box.
        /// Returns true after OK, with the parameter's edit value set.
        /// </summary>
        public static bool execute(Form parent, SpecificSettings settings, Languages languages,
            BitsParameter parameter, string value)
        {
            if (parameter == null)
            {
                Logger.LogError("parameter is null");
                return false;
            }

            BitEditForm dlg = new BitEditForm();
            dlg.locParameter = parameter;

            if (settings != null)
            {
                settings.loadWindowInfos(dlg);
            }
            FormsUtil.checkOnScreen(dlg, parent);
            if (languages != null)
            {
                languages.loadFormAndControlTexts(dlg);
            }

            dlg.labelDescription.Text = parameter.codeName + " - " + parameter.localizedDescription;

            // numHexDigits 4 gives 16 bits and a maximum of FFFF; 16 digits use the whole UInt64.
            int numHexDigits = parameter.numHexDigits;
            if (numHexDigits >= 16)
            {
                dlg.locMaxValue = UInt64.MaxValue;
            }
            else
            {
                dlg.locMaxValue = (1UL << (numHexDigits << 2)) - 1UL;
            }
            dlg.textBoxValue.MaxLength = numHexDigits;

            UInt64 startValue;
            if (!tryParseHex(parameter.editValue, out startValue))
            {
                double parsed;
                parameter.parseNumeric(parameter.editValue, out parsed);
                startValue = (UInt64)parsed;
            }
            dlg.locValue = startValue & dlg.locMaxValue;

            dlg.createBitCheckBoxes();
            dlg.showValue(true);

            // A hex digit typed on the grid replaces the hex text, with the caret after it.
            string typed = null;
            if (value != null && value.Length == 3 && value[0] == '{' && value[2] == '}')
            {
                typed = value.Substring(1, 1);
            }
            dlg.ActiveControl = dlg.textBoxValue;
            if (typed != null)
            {
                dlg.textBoxValue.Text = typed;
                dlg.textBoxValue.SelectionStart = dlg.textBoxValue.Text.Length;
                dlg.textBoxValue.SelectionLength = 0;
            }
            else
            {
                dlg.textBoxValue.SelectAll();
            }

            dlg.ShowDialog();

            bool ret = dlg.locResult;
            if (ret)
            {
                parameter.setEditValue(parameter.formatNumeric(dlg.locValue), null);
            }
            if (settings != null)
            {
                settings.saveWindowInfos(dlg);
            }
            dlg.Close();
            dlg.Dispose();
            dlg = null;
            return ret;
        }

        /// <summary>
        /// Accepts plain hex ("00A5") or with a 0x prefix; an empty text is 0, as in
        /// BitsParameter.parseNumeric.
        /// </summary>
        private static bool tryParseHex(string text, out UInt64 result)
        {
            result = 0;
            if (text == null) return false;
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            if (text.Length == 0) return true;
            return UInt64.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// A bit is shown when it is inside the parameter's bit mask or, for a parameter without a
        /// mask, when its text is not "-" (the same rule as the parameter's printout).
        /// </summary>
        private bool isBitVisible(int bitIndex)
        {
            UInt64 mask = locParameter.bitsMask;
            if (mask != 0)
            {
                return (mask & (1UL << bitIndex)) != 0;
            }
            string text = locParameter[bitIndex];
            return text == null || !text.Trim().Equals("-");
        }

        /// <summary>
        /// One check box per visible bit, stacked in the scrolling panel; Tag holds the bit index.
        /// </summary>
        private void createBitCheckBoxes()
        {
            panelBits.SuspendLayout();
            int numBits = Math.Min(locParameter.numBits, 64);
            int top = 3;
            for (int i = 0; i < numBits; i++)
            {
                if (!isBitVisible(i)) continue;

                CheckBox checkBox = new CheckBox();
                checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                checkBox.AutoEllipsis = true;
                checkBox.Location = new Point(6, top);
                checkBox.Name = "checkBoxBit" + i.ToString("00");
                checkBox.Size = new Size(Math.Max(panelBits.ClientSize.Width - 12, 100), 20);
                checkBox.TabIndex = locBitCheckBoxes.Count;
                checkBox.Tag = i;
                checkBox.Text = i.ToString("00") + " - " + locParameter[i];
                checkBox.UseMnemonic = false;
                checkBox.UseVisualStyleBackColor = true;
                checkBox.CheckedChanged += checkBoxBit_CheckedChanged;
                panelBits.Controls.Add(checkBox);
                locBitCheckBoxes.Add(checkBox);
                top += 22;
            }
            panelBits.ResumeLayout(false);
        }

        /// <summary>
        /// Writes locValue into the boxes and, when asked, into the hex text.
        /// </summary>
        private void showValue(bool updateText)
        {
            locDisableUpdate++;
            foreach (CheckBox checkBox in locBitCheckBoxes)
            {
                int bitIndex = (int)checkBox.Tag;
                checkBox.Checked = (locValue & (1UL << bitIndex)) != 0;
            }
            if (updateText)
            {
                textBoxValue.Text = locValue.ToString("X" + locParameter.numHexDigits.ToString());
                textBoxValue.BackColor = SystemColors.Window;
                buttonOk.Enabled = true;
            }
            locDisableUpdate--;
        }

        private void checkBoxBit_CheckedChanged(object sender, EventArgs e)
        {
            if (locDisableUpdate > 0) return;

            CheckBox checkBox = (CheckBox)sender;
            UInt64 bit = 1UL << (int)checkBox.Tag;
            if (checkBox.Checked)
            {
                locValue |= bit;
            }
            else
            {
                locValue &= ~bit;
            }
            showValue(true);
        }

        /// <summary>
        /// A text that is not hex or does not fit turns the box red and disables OK; a valid one
        /// updates the boxes. Hidden bits take the value typed here too.
        /// </summary>
        private void textBoxValue_TextChanged(object sender, EventArgs e)
        {
            if (locDisableUpdate > 0) return;

            UInt64 newValue;
            bool valid = tryParseHex(textBoxValue.Text, out newValue) && newValue <= locMaxValue;
            if (valid)
            {
                locValue = newValue;
                showValue(false);
                textBoxValue.BackColor = SystemColors.Window;
            }
            else
            {
                textBoxValue.BackColor = Color.Red;
            }
            buttonOk.Enabled = valid;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            locResult = true;
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            locResult = false;
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            labelDescription = new Label();
            labelValue = new Label();
            textBoxValue = new TextBox();
            groupBoxBits = new GroupBox();
            panelBits = new Panel();
            buttonOk = new Button();
            buttonCancel = new Button();
            groupBoxBits.SuspendLayout();
            SuspendLayout();
            //
            // labelDescription
            //
            labelDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelDescription.AutoEllipsis = true;
            labelDescription.Location = new Point(12, 9);
            labelDescription.Name = "labelDescription";
            labelDescription.Size = new Size(376, 20);
            labelDescription.TabIndex = 0;
            labelDescription.TextAlign = ContentAlignment.MiddleLeft;
            //
            // labelValue
            //
            labelValue.Location = new Point(12, 35);
            labelValue.Name = "labelValue";
            labelValue.Size = new Size(126, 20);
            labelValue.TabIndex = 1;
            labelValue.Text = "labelValue";
            labelValue.TextAlign = ContentAlignment.MiddleRight;
            //
            // textBoxValue
            //
            textBoxValue.BackColor = SystemColors.Window;
            textBoxValue.CharacterCasing = CharacterCasing.Upper;
            textBoxValue.Font = new Font(FontFamily.GenericMonospace, 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            textBoxValue.Location = new Point(144, 35);
            textBoxValue.Name = "textBoxValue";
            textBoxValue.Size = new Size(150, 20);
            textBoxValue.TabIndex = 2;
            textBoxValue.TextChanged += new EventHandler(textBoxValue_TextChanged);
            //
            // groupBoxBits
            //
            groupBoxBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxBits.Controls.Add(panelBits);
            groupBoxBits.Location = new Point(12, 63);
            groupBoxBits.Name = "groupBoxBits";
            groupBoxBits.Size = new Size(376, 330);
            groupBoxBits.TabIndex = 3;
            groupBoxBits.TabStop = false;
            groupBoxBits.Text = "groupBoxBits";
            //
            // panelBits
            //
            panelBits.AutoScroll = true;
            panelBits.Dock = DockStyle.Fill;
            panelBits.Location = new Point(3, 16);
            panelBits.Name = "panelBits";
            panelBits.Size = new Size(370, 311);
            panelBits.TabIndex = 0;
            //
            // buttonOk
            //
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(206, 403);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(88, 30);
            buttonOk.TabIndex = 4;
            buttonOk.Text = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            //
            // buttonCancel
            //
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(300, 403);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(88, 30);
            buttonCancel.TabIndex = 5;
            buttonCancel.Text = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            //
            // BitEditForm
            //
            AcceptButton = buttonOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(400, 445);
            Controls.Add(labelDescription);
            Controls.Add(labelValue);
            Controls.Add(textBoxValue);
            Controls.Add(groupBoxBits);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(320, 300);
            Name = "BitEditForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "BitEditForm";
            groupBoxBits.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
