/*
 * Models a numeric parameter bounded by a minimum and a maximum, kept as a two-element array
 * parsed from a ';'-separated limits string. checkLimits rounds a candidate through the device
 * integer form and then either clamps it or rejects it. Values from a parameter file, the device,
 * the editor and the random setter go through it. Grid editing opens a text box over the cell in
 * startEdit; KeyDown turns Return into a commit and Escape into an abort, Validating checks the
 * text and calls the matching callback, and stopEdit removes the box. IConvertReadWrite reads and
 * writes the value as Modbus registers.
 */
using System;
using System.Collections.Generic;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.Biz.Comm;
using System.Windows.Forms;
using System.Drawing;
using BoardPrg4.UI.UserControls;


namespace BoardPrg4.Biz
{
    public class NumericParameter : GenericNumericParameter, IFilePar, IConvertReadWrite
    {
        /// <summary>
        /// Index 0 is the minimum and index 1 the maximum. The constructor allocates both as zero,
        /// setLimits fills the same array in place, and close sets it to null.
        /// </summary>
        private double[] locLimits;

        /// <summary>
        /// Set by Escape so that Validating calls the abort callback instead of storing the text.
        /// </summary>
        private bool locAborting = false;
        /// <summary>
        /// Editing state, live between startEdit and stopEdit(3): the overlay text box, its host
        /// form, and the commit and abort callbacks.
        /// </summary>
        private TextBox locTextBox = null;
        private Form locParentForm = null;
        private IGridEditingRefresh locEditCallBack = null;
        private IGridEditingRefresh locAbortCallBack = null;
        
        public NumericParameter() : base ()
        {
            locLimits = new double[2];
        }
        public override void close()
        {
            // The bounds are dropped only on the first call, while locClosing is still false;
            // base.close runs every time.
            if (!locClosing)
            {
                locLimits = null;
            }
            base.close();
        }
        
        /// <summary>
        /// Guard for the min, max and random setters. It logs and fails when the object is closed
        /// or when the array is null or shorter than two.
        /// </summary>
        private bool basicChecks()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if (locLimits == null)
            {
                Logger.LogError("locLimits is null");
                return false;
            }
            if (locLimits.Length < 2)
            {
                Logger.LogError("locLimits is not correct");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rounds value to device precision, then clamps it into the bounds when force is true, or
        /// returns false when it is outside them. With limits 0;10, one decimal and value 12.34,
        /// the value is rounded to 12.3 and then becomes 10 when forced, or gives false when not. A
        /// null or short array returns force and leaves value unchanged.
        /// </summary>
        private bool checkLimits(ref double value, bool force)
        {
            if (locLimits == null)
            {
                return force;
            }
            if (locLimits.Length < 2)
            {
                return force;
            }
            #region check value by translate to PC

            double translatedNum = Math.Round(value, getNumberOfDecimals());
            long l_translatedNum = getDeviceNumericValue(translatedNum);
            value = getPCNumericValue(l_translatedNum);            
            // Rounding again after the round trip leaves at most getNumberOfDecimals decimals
            // before the value is compared with the bounds.
            value = Math.Round(value, getNumberOfDecimals());
            #endregion

            if (value < locLimits[0])
            {
                if (force)
                {
                    value = locLimits[0];
                }
                else
                {
                    return false;
                }
            }
            if (value > locLimits[1])
            {
                if (force)
                {
                    value = locLimits[1];
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Always forces, so a numeric value is clamped into range before it is formatted.
        /// </summary>
        private string assignValue(double value)
        {
            checkLimits(ref value, true);
            return formatNumeric(value);
        }
        
        #region GenericNumericParameter overrides
        public override bool setLimits(string limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (!base.setLimits(ref limits, brdFileManager, languages))
            {
                return false;
            }
            // A null string after the base call resets both bounds to zero rather than removing
            // them, so checkLimits then clamps every forced value to 0.
            if (limits == null)
            {
                if (locLimits != null)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        locLimits[i] = 0;
                    }
                }
                return true;
            }
            string[] splitLimits = limits.Split(new char[] { ';' });
            // Exactly two entries are required: the minimum, then the maximum.
            if (splitLimits.Length != 2)
            {
                return false;
            }
            // Parsing goes into a temporary array that is copied over only when both entries
            // parse, so a failure leaves the current bounds untouched.
            double[] parsedLimits = new double[2];
            for (int i = 0; i < 2; i++)
            {                
                if (!NumberUtil.TryParse(splitLimits[i], out parsedLimits[i]))
                {
                    return false;
                }                
            }                
            Array.Copy(parsedLimits, locLimits, 2);
            return true;
        }
        
        public override string assignValue(string value, CustomCharSets charSets)
        {
            double doubleValue;
            if (parseNumeric(value, out doubleValue))
            {
                return assignValue(doubleValue);
            }
            return value;
        }
        public override bool isAtMinimumValue()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            double doubleValue;
            // True when the parsed edit value equals the minimum exactly.
            return parseNumeric(editValue, out doubleValue) && doubleValue == locLimits[0];
        }
        public override void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            setEditValue(formatNumeric(locLimits[0]), devConf.charSets);
        }
        public override void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            // With the two-element array, Length - 1 is index 1, the maximum.
            setEditValue(formatNumeric(locLimits[locLimits.Length - 1]), devConf.charSets);
        }
        public override void setToRandomValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            // Picks a random value between the bounds; checkLimits then rounds it to device
            // precision and keeps it in range.
            double value = NumberUtil.random(locLimits[0], locLimits[locLimits.Length - 1]);
            checkLimits( ref value, true);
            setEditValue(formatNumeric(value), devConf.charSets);
        }
        public override void startEdit(SpecificSettings settings, Languages languages, Form parentForm, Rectangle editArea, KeyEventArgs e, CustomCharSets charSets,
            IGridEditingRefresh startCallback, IGridEditingRefresh editCallBack, IGridEditingRefresh abortCallBack)
        {
            locAborting = false;
            locParentForm = parentForm;
            locEditCallBack = editCallBack;
            locAbortCallBack = abortCallBack;
            if (locParentForm == null)
            {
                Logger.LogError("locParentForm is null");
            }

            // augmentText stays null for keys that should not open the editor. An empty string
            // opens it without forwarding a key; any other text is replayed with SendKeys.
            string augmentText = null;
            if (e != null)
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                    case Keys.F2:
                        augmentText = "";
                        break;
                    case Keys.OemMinus:
                    case Keys.Subtract:
                        // Both minus keys are replayed as {SUBTRACT}, so typing a negative number
                        // can start straight from the grid.
                        augmentText = "{SUBTRACT}";
                        break;
                    default:
                        if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
                        {
                            int num = (int)e.KeyCode;
                            // Keypad key codes are consecutive, so NumPad4 minus NumPad0 gives 4,
                            // which is sent as "4".
                            num = num - (int)Keys.NumPad0;
                            augmentText = num.ToString();
                        }
                        else if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                        {
                            int num = (int)e.KeyCode;
                            num = num - (int)Keys.D0;
                            augmentText = num.ToString();
                        }
                        break;
                }
                // When a key event is given, any other key leaves the cell without an editor.
                if (augmentText == null)
                {
                    return;
                }
            }
            locTextBox = new TextBox();
            locTextBox.Visible = false;
            if (locParentForm != null)
            {
                locParentForm.Controls.Add(locTextBox);
            }
            locTextBox.BringToFront();
            locTextBox.Location = new Point(editArea.Location.X, editArea.Location.Y);
            locTextBox.Size = new Size(editArea.Width, editArea.Height);
            locTextBox.Text = editValue;
            // The current text is fully selected, so a replayed digit or minus replaces it instead
            // of being appended.
            locTextBox.SelectAll();
            locTextBox.BackColor = Color.LightGreen;
            locTextBox.Visible = true;
            // Focus is set before SendKeys so the replayed key reaches the text box.
            locTextBox.Focus();
            locTextBox.KeyDown += KeyDown;
            locTextBox.Validating += Validating;
            if (augmentText != null)
            {
                if (!"".Equals(augmentText))
                {
                    SendKeys.Send(augmentText);
                }                
                // Marking the key handled keeps the grid from also acting on the key that opened
                // the editor.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            if (startCallback != null)
            {
                startCallback(this);
            }
        }
        /// <summary>
        /// Bit 1 unhooks the handlers, removes the text box from the form and disposes it; bit 2
        /// forgets the form and callbacks. Validating passes 3 to do both.
        /// </summary>
        private void stopEdit(int mask)
        {
            if ((mask & 1) != 0)
            {
                locTextBox.Validating -= Validating;
                locTextBox.KeyDown -= KeyDown;
                if (locParentForm != null)
                {
                    locParentForm.Controls.Remove(locTextBox);
                }
                locTextBox.Dispose();
                locTextBox = null;
            }
            if ((mask & 2) != 0)
            {
                locParentForm = null;
                locEditCallBack = null;
                locAbortCallBack = null;
            }
        }
        private void KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    locAborting = false;
                    // Moving focus away raises Validating, which performs the commit; Return is
                    // swallowed so the box does not act on it too.
                    locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    locAborting = true;
                    // Escape restores the original text before focus leaves, so Validating can
                    // accept it and then call the abort callback.
                    locTextBox.Text = editValue;                    
                    locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }
        /// <summary>
        /// Runs when focus leaves the text box. Unparsable or out-of-range text cancels the focus
        /// change, turns the box red and selects the text, so the editor stays open; this check
        /// also runs on Escape, before locAborting is looked at.
        /// </summary>
        private void Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            double newValue;
            if (!parseNumeric(locTextBox.Text, out newValue))
            {
                e.Cancel = true;
                locTextBox.BackColor = Color.Red;
                locTextBox.SelectAll();
                return;
            }
            if (!checkLimits(ref newValue, false))
            {
                e.Cancel = true;                
                locTextBox.BackColor = Color.Red;
                locTextBox.SelectAll();
                return;
            }
            if (!locAborting)
            {
                // Stores the rounded, formatted value rather than the raw text.
                setEditValue(formatNumeric(newValue), null);
                if (locEditCallBack != null)
                {
                    locEditCallBack(this);
                }
            }
            else
            {
                if (locAbortCallBack != null)
                {
                    locAbortCallBack(this);
                }                
            }
            stopEdit(3);
        }
        #endregion
        #region IFilePar Members

        /// <summary>
        /// Reads a parameter-file value without clamping it. Unparsable or out-of-range text is
        /// reported with the localized WrongValue message (%1 is the file text, %2 is codeName) and
        /// is not assigned. That early return happens only when errorMessages is given; without it,
        /// the value goes on to assignValue and is clamped.
        /// </summary>
        void IFilePar.fromParFile(string stringValue, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            double value;
            bool error = false;
            if (!parseNumeric(stringValue, out value))
            {                
                error = true;
            }
            else if (!checkLimits(ref value, false))
            {
                error = true;
            }
            if (error && errorMessages != null)
            {
                string errormessage = null;
                if (languages != null)
                {
                    errormessage = languages.getMessage("MessagePar", "WrongValue");
                    errormessage = errormessage.Replace("%1", stringValue);
                    errormessage = errormessage.Replace("%2", codeName);
                }
                if (errormessage != null)
                {
                    errorMessages.Add(errormessage);
                }
                return;
            }
            setEditValue(assignValue(value), charSets);
        }

        string IFilePar.toParFile()
        {
            return editValue;
        }

        #endregion

        #region IConvertReadWrite Members

        void IConvertReadWrite.fromDevice(List<ushort> registers, ref int offset, bool Mswf, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError("NumericParameter already closed");
                return;
            }
            // The base fromDevice check runs first; when it fails, nothing is decoded here.
            if (!fromDevice(registers, offset, Mswf, errorMessages, languages))
            {
                return;
            }
            bool l_negativeValues = false;
            // Only the minimum decides whether fromRegs is told that negative values are possible.
            if (locLimits != null && locLimits.Length > 0)
            {
                if (locLimits[0] < 0)
                {
                    l_negativeValues = true;
                }
            }
            double value = ModBusProtocol.fromRegs(registers, ref offset, numberOfModbusRegisters, l_negativeValues, Mswf);

            #region assign value
            // The decoded number is truncated to a device integer and converted to the PC value
            // the class works with.
            long translatedNum = (long)value;
            value = getPCNumericValue(translatedNum);
            // Force is false even without bounds, so an out-of-range value is reported, and with a
            // null array every value is. The value is still stored below, after assignValue clamps
            // it.
            if (!checkLimits(ref value, false))
            {
                if (errorMessages != null)
                {
                    string errormessage = null;
                    if (languages != null)
                    {
                        errormessage = languages.getMessage("MessageRead", "WrongValue");
                        errormessage = errormessage.Replace("%2", codeName);
                        errormessage = errormessage.Replace("%1", formatNumeric(value));
                    }
                    if (errormessage != null)
                    {
                        errorMessages.Add(errormessage);
                    }
                }                
            }
            setDeviceValue(assignValue(value), charSets);
            #endregion
        }
        void IConvertReadWrite.toDevice(List<ushort> registers, ref int offset, bool Mswf, CustomCharSets charSets, ErrorUtil errorMessages, Languages languages)
        {
            // The zero registers are added before the closed check, so even a closed parameter
            // adds its register count to the list.
            for (int i = 0; i < numberOfModbusRegisters; i++)
            {
                registers.Add((ushort)0);
            }
            if (locClosing)
            {
                Logger.LogError("NumericParameter already closed");
                return;
            }
            double doubleValue = 0;
            parseNumeric(editValue, out doubleValue);
            // The parsed edit value is converted to the device integer and written by toRegs at
            // offset.
            ModBusProtocol.toRegs(getDeviceNumericValue(doubleValue), registers, ref offset, numberOfModbusRegisters, Mswf);
        }
        
        #endregion
    }
}
