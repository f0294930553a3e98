/*
 * Holds a numeric setting whose only allowed values come from a fixed list, each paired with a
 * text id that is shown to the user in the current language. setLimits reads the list from
 * "number:textId" pairs, then onLanguageChange looks up the labels and re-renders every stored
 * value, so the edit, device, saved and default strings hold labels, not numbers. startEdit places
 * a drop-down combo over a grid cell; KeyDown and Validating then commit or abort the edit and
 * remove the combo through stopEdit. Values read from or written to the device travel as Modbus
 * registers and are snapped to the nearest allowed value at or above them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BoardPrg4.Biz.Utility;
using BoardPrg4.Biz.Comm;
using EnhancedComboBox = BoardPrg4.UI.UserControls.EnhancedComboBox;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    public class NumericTextListParameter : GenericNumericParameter, IFilePar, IConvertReadWrite
    {
        /*********************************
         * FIELDS
         *********************************/
        double[] locNumericLimits;
        /// <summary>
        /// Parallel to locNumericLimits: entry i here and in locLocalizedTextualLimits is the label
        /// for locNumericLimits[i], so formatNumeric and startEdit depend on all three arrays
        /// having the same length.
        /// </summary>
        string[] locTextIdLimits;
        string[] locLocalizedTextualLimits;
        /// <summary>
        /// Set by Escape in KeyDown and read by Validating to choose between committing the edit
        /// and calling the abort callback.
        /// </summary>
        bool locAborting;

        /// <summary>
        /// Exists only between startEdit and stopEdit; stopEdit disposes it and sets it back to
        /// null.
        /// </summary>
        EnhancedComboBox locComboBox;
        Form locParentForm;

        /// <summary>
        /// Kept from startEdit so Validating can report the outcome; stopEdit with bit 2 clears
        /// both.
        /// </summary>
        IGridEditingRefresh locEditCallBack;
        IGridEditingRefresh locAbortCallBack;

        /*********************************
         * CONSTRUCTORS
         *********************************/
        public NumericTextListParameter()
            : base()
        {
            locNumericLimits = null;
            locTextIdLimits = null;
            locLocalizedTextualLimits = null;
        }

        /// <summary>
        /// The arrays are released only on the first close, but base.close runs on every call.
        /// </summary>
        public override void close()
        {
            if (!locClosing)
            {
                locNumericLimits = null;
                if (locTextIdLimits != null)
                {
                    for (int i = 0; i < locTextIdLimits.Length; i++)
                    {
                        locTextIdLimits[i] = null;
                    }
                }

                locTextIdLimits = null;
                if (locLocalizedTextualLimits != null)
                {
                    for (int i = 0; i < locLocalizedTextualLimits.Length; i++)
                    {
                        locLocalizedTextualLimits[i] = null;
                    }
                }
                locLocalizedTextualLimits = null;
            }
            base.close();
        }

        /*********************************
        * METHODS
        *********************************/
        bool basicChecks()
        {
            // Guards the methods that index locNumericLimits[0] or its last entry, so an empty or
            // missing list is logged instead of throwing.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return (false);
            }
            if (locNumericLimits == null)
            {
                Logger.LogError("locNumericLimits is null");
                return (false);
            }

            if (locNumericLimits.Length < 1)
            {
                Logger.LogError("locNumericLimits is not correct");
                return (false);
            }

            return (true);
        }


        /// <summary>
        /// With no list, returns force unchanged and leaves value alone. Otherwise it returns true
        /// when the value matches an entry exactly. When force is set, an unmatched value is first
        /// moved to the nearest entry above it. The scan only snaps correctly if the list is in
        /// ascending order, and setLimits keeps the order the limits were given in.
        /// </summary>
        bool checkLimits(ref double value, bool force)
        {
            if (locNumericLimits == null)
                return (force);
            if (locNumericLimits.Length < 1)
                return (force);
            // prima arrotondo a numero intero, perchè sul dispositivo il numerico viene limitato a numero intero
            double localValue = Math.Round(value, 0);
            // Converting to the device form and back with the base class conversions makes the
            // comparison use the value as it would travel to the device. Math.Round rounds halves
            // to even, so 2.5 becomes 2.
            long devValue = getDeviceNumericValue(localValue);
            value = getPCNumericValue(devValue);

            // Example with limits {0, 5, 10}: 3.4 rounds to 3, fails to match 0, and is below 5.
            // With force it becomes 5; without force the method returns false.
            for (int i = 0; i < locNumericLimits.Length; i++)
            {
                if (value == locNumericLimits[i])
                    return (true);
                if (value < locNumericLimits[i])
                {
                    if (force)
                    {
                        value = locNumericLimits[i];
                        return (true);
                    }
                    return (false);
                }
            }
            // A value above every entry, such as 12 with the list above, is clamped to the last
            // entry, 10, when force is set.
            if (force)
            {
                value = locNumericLimits[locNumericLimits.Length - 1];
                return (true);
            }
            return (false);
        }
        /// <summary>
        /// Snaps the value onto the list and then returns its label, so callers get display text
        /// rather than a number.
        /// </summary>
        string assignValue(double value)
        {
            checkLimits(ref value, true);
            return (formatNumeric(value));
        }
        /*********************************
        * OVERRIDES
        *********************************/
        public override bool parseNumeric(string value, out double parsedValue)
        {
            // An empty or null string counts as parsed and yields 0. A leading minus is removed
            // before splitting so that the sign is not taken as a separator.
            parsedValue = 0;
            if (value == null)
                value = "";
            if (value.Length == 0)
                return (true);
            bool neg = false;
            if (value.StartsWith("-"))
            {
                neg = true;
                value = value.Substring(1);
            }
            // Only the part before the first '-' is parsed. For example, "-2-Low" becomes "2-Low",
            // splits into "2" and "Low", and gives -2 once the sign is put back.
            string[] limits = value.Split('-');
            if (limits.Length == 0)
                return (false);
            if (neg)
                limits[0] = "-" + limits[0].Trim();
            // If the text is not a number, a single character is accepted and its character code
            // becomes the value. Any other text fails.
            if (!NumberUtil.TryParse(limits[0], out parsedValue))
            {
                limits[0] = limits[0].Trim();
                if (limits[0].Length != 1)
                    return (false);
                parsedValue = limits[0][0];
            }
            parsedValue = Math.Round(parsedValue, 0);

            return (true);
        }

        public override string formatNumeric(double value)
        {

            // Returns the label for an exact match, and an empty string when the value is not in
            // the list or no list is set.
            if (locNumericLimits != null && locNumericLimits.Length != 0)
            {
                for (int i = 0; i < locNumericLimits.Length; i++)
                {
                    if (value == locNumericLimits[i])
                        return (locLocalizedTextualLimits[i]);
                }


            }
            return ("");
        }

        /*********************************
        * METHODS
        *********************************/


        public override bool setLimits(string limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            // The base class may rewrite limits through the ref parameter. When it becomes null,
            // the list is cleared and any value is accepted by checkLimits.
            if (!base.setLimits(ref limits, brdFileManager, languages))
                return false;
            if (limits == null)
            {
                locNumericLimits = null;
                locTextIdLimits = null;
                locLocalizedTextualLimits = null;
                return (true);
            }
            // Example: "0:TxtOff; 1:TxtOn" gives numbers {0, 1} and ids {"TxtOff", "TxtOn"}. An
            // empty entry, such as one left by a trailing ';', or an entry without exactly one ':'
            // makes the method return false partway through.
            string[] valTexts = limits.Split(';');
            locNumericLimits = new double[valTexts.Length];
            locTextIdLimits = new string[valTexts.Length];
            locLocalizedTextualLimits = new string[valTexts.Length];
            for (int i = 0; i < valTexts.Length; i++)
            {
                string valText = valTexts[i].Trim();
                if (valText.Equals(""))
                    return (false);
                string[] vt = valText.Split(':');
                if (vt.Length != 2)
                    return (false);
                if (!NumberUtil.TryParse(vt[0], out locNumericLimits[i]))
                    return (false);
                locTextIdLimits[i] = vt[1].Trim();
            }
            // Fills the localized labels at once, so formatNumeric can work as soon as the limits
            // are set.
            onLanguageChange(brdFileManager, languages, errorMessages);
            return (true);
        }
        public override string assignValue(string value, CustomCharSets charSets)
        {
            double numeric;
            // Text that parses is snapped and turned into its label. Text that does not parse is
            // returned as it was.
            if (parseNumeric(value, out numeric))
                return (assignValue(numeric));
            return (value);
        }

        public override bool isAtMinimumValue()
        {
            if (!basicChecks())
                return (false);
            double numeric;
            if (!parseNumeric(editValue, out numeric))
                return (false);
            // Relies on the list being ascending, so that entry 0 is the minimum.
            return (numeric == locNumericLimits[0]);
        }

        protected override void onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            base.onLanguageChange(brdFileManager, languages, errorMessages);
            // Without a file manager, the raw text id serves as the label.
            for (int i = 0; i < locLocalizedTextualLimits.Length; i++)
            {
                if (brdFileManager != null)
                    locLocalizedTextualLimits[i] = brdFileManager.getMessage(languages, locTextIdLimits[i], true, errorMessages);
                else
                    locLocalizedTextualLimits[i] = locTextIdLimits[i];
            }
            // Re-parses each non-empty stored string and runs it through assignValue, so that
            // stored values take on the new language's labels.
            if (!locEditValue.Equals(""))
                locEditValue = assignValue(locEditValue, null);
            if (!locDeviceValue.Equals(""))
                locDeviceValue = assignValue(locDeviceValue, null);
            if (!locSavedValue.Equals(""))
                locSavedValue = assignValue(locSavedValue, null);
            if (!locDefaultValue.Equals(""))
                locDefaultValue = assignValue(locDefaultValue, null);

        }

        public override void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
                return;
            setEditValue(formatNumeric(locNumericLimits[0]), devConf.charSets);
        }

        public override void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
                return;
            setEditValue(formatNumeric(locNumericLimits[locNumericLimits.Length - 1]), devConf.charSets);
        }

        public override void setToRandomValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
                return;

            // The cast truncates the random result to an index into the list.
            double rand = NumberUtil.random(0, locNumericLimits.Length - 1);

            rand = locNumericLimits[(int)rand];

            checkLimits(ref rand, true);

            setEditValue(formatNumeric(rand), devConf.charSets);
        }

        public override bool isSaved()
        {
            // A closed object reports itself as saved, so it never asks to be saved.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return (true);
            }
            double editValue = 0;
            // Compares parsed numbers rather than strings. Text that fails to parse counts as
            // unsaved.
            if (!parseNumeric(locEditValue, out editValue))
                return (false);
            double savedValue = 0;
            if (!parseNumeric(locSavedValue, out savedValue))
                return (false);
            return (editValue == savedValue);
        }

        public override bool isDifferent()
        {
            // A closed object, or text that fails to parse, counts as different from the device.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return (true);
            }
            double editValue = 0;
            if (!parseNumeric(locEditValue, out editValue))
                return (true);
            double deviceValue = 0;
            if (!parseNumeric(locDeviceValue, out deviceValue))
                return (true);
            return (editValue != deviceValue);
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
            // The key that opened the editor decides whether editing starts at all. A null key
            // means nothing is forwarded, "" means start without forwarding anything, and any
            // other string is replayed into the combo with SendKeys.
            string key = null;
            if (e != null)
            {
                // In SendKeys notation "%" means Alt, so Alt+Down is replayed to open the
                // drop-down list. No later check changes it, because Down is neither Return, F2
                // nor a digit.
                if (e.Alt && e.KeyCode == Keys.Down)
                    key = "%{DOWN}";
                switch (e.KeyCode)
                {
                    // Return and F2 open the editor without sending any key.
                    case Keys.Return:
                    case Keys.F2:
                        key = "";
                        break;
                }
                 
                // Keys.NumPad0 to NumPad9 are 96 to 105 and Keys.D0 to D9 are 48 to 57. Both
                // ranges are turned into the digit character, so NumPad7 (103) becomes "7".
                if ((int)e.KeyCode >= 96 && (int)e.KeyCode <= 105)
                {
                    int ikey = (int)e.KeyCode;
                    ikey -= 96;
                    key = ikey.ToString();
                }
                if ((int)e.KeyCode >= 48 && (int)e.KeyCode <= 57)
                {
                    int ikey = (int)e.KeyCode;
                    ikey -= 48;
                    key = ikey.ToString();
                } 
                
                // Any other key leaves the grid alone. A null event skips this check, so editing
                // starts with nothing forwarded.
                if (key == null)
                    return;
            }

            // The combo stays hidden until it is sized and filled, and is then shown over the cell
            // area it was given.
            locComboBox = new EnhancedComboBox();
            locComboBox.Visible = false;
            if (locParentForm != null)
                locParentForm.Controls.Add(locComboBox);
            locComboBox.BringToFront();

            locComboBox.Location = editArea.Location;
            locComboBox.Size = editArea.Size;

            if (locLocalizedTextualLimits == null)
            {
                Logger.LogError("Limits is null");
            }
            else
            {
                foreach (var item in locLocalizedTextualLimits)
                {                    
                    locComboBox.Items.Add(item);
                }                
            }
            locComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Selects the list item whose text equals the current edit value. If none matches, the
            // text is assigned directly.
            int itemIndex = locComboBox.FindStringExact(editValue);
            if (itemIndex >= 0)
            {
                locComboBox.SelectedIndex = itemIndex;        
            }
            else
            {                
                locComboBox.Text = editValue;
            }
            
            locComboBox.BackColor = Color.LightGreen;
            locComboBox.Visible = true;
            locComboBox.Focus();
            locComboBox.KeyDown += KeyDown;
            locComboBox.Validating += Validating;
            // The key is sent only after the combo has focus, so the replayed keystroke reaches
            // the combo. Marking the original event handled stops the grid from processing it as
            // well.
            if (key != null)
            {
                if (!"".Equals(key))
                    SendKeys.Send(key);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // Called last, once the combo is visible and wired to its handlers.
            if (startCallback != null)
                startCallback(this);
        }

        /// <summary>
        /// Bit 1 removes and disposes the combo; bit 2 drops the form and callback references.
        /// Validating passes both bits.
        /// </summary>
        void stopEdit(int mask)
        {
            if ((mask & 1) != 0)
            {
                locComboBox.Validating -= Validating;
                locComboBox.KeyDown -= KeyDown;
                if (locParentForm != null)
                    locParentForm.Controls.Remove(locComboBox);
                locComboBox.Dispose();
                locComboBox = null;
            }
            if ((mask & 2) != 0)
            {
                locParentForm = null;
                locEditCallBack = null;
                locAbortCallBack = null;
            }
        }

        void KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Moving focus away raises Validating, which commits the chosen value.
                case Keys.Return:
                    locAborting = false;
                    locComboBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                // Restores the original value first, so that Validating's checks pass, and then
                // moves focus. Because locAborting is now true, Validating calls the abort
                // callback and stores nothing.
                case Keys.Escape:
                    locAborting = true;
                    int itemIndex = locComboBox.FindStringExact(editValue);
                    if (itemIndex >= 0)
                    {
                        locComboBox.SelectedIndex = itemIndex;
                    }
                    else
                    {
                        locComboBox.Text = editValue;
                    }
                    locComboBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        void Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            double value;
            // A bad value cancels the focus change and turns the combo red, which keeps the user
            // in the editor. Here checkLimits runs without force, so only exact list values are
            // accepted.
            if (!parseNumeric(locComboBox.Text, out value))
            {
                e.Cancel = true;
                locComboBox.BackColor = Color.Red;
                locComboBox.SelectAll();
                return;
            }

            if (!checkLimits(ref value, false))
            {
                e.Cancel = true;
                locComboBox.BackColor = Color.Red;
                locComboBox.SelectAll();
                return;
            }
            // Only here is the new value stored, as its label.
            if (!locAborting)
            {
                setEditValue(formatNumeric(value), null);
                if (locEditCallBack != null)
                    locEditCallBack(this);
            }
            else
            {
                if (locAbortCallBack != null)
                    locAbortCallBack(this);
            }
            // Runs on both the commit path and the abort path, and only after every check has
            // passed.
            stopEdit(1 | 2);
        }

        /*********************************
        * IFILEPAR
        *********************************/
        void IFilePar.fromParFile(string stringValue, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            double value;
            bool ok = false;
            // Here ok is set to true when the value fails to parse or is not in the list.
            if (!parseNumeric(stringValue, out value))
                ok = true;
            else
            {
                if (!checkLimits(ref value, false))
                    ok = true;
            }
            // A rejected value is dropped only when errorMessages is given. With a null
            // errorMessages it goes on to setEditValue and is snapped to the list.
            if (ok && errorMessages != null)
            {
                string message = null;
                if (languages != null)
                {
                    message = languages.getMessage("MessagePar", "WrongValue");
                    message = message.Replace("%1", stringValue);
                    message = message.Replace("%2", codeName);
                }
                if (message != null)
                    errorMessages.Add(message);
                return;
            }
            setEditValue(assignValue(value), charSets);
        }
        string IFilePar.toParFile()
        {
            return (editValue);
        }

        /*********************************
        * IConvertReadWrite
        *********************************/
        void IConvertReadWrite.fromDevice(List<ushort> registers, ref int offset, bool Mswf, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError("NumericParameter already closed");
                return;
            }
            if (!fromDevice(registers, offset, Mswf, errorMessages, languages))
                return;

            // Set to true when any allowed value is negative. It is passed to fromRegs, where it
            // decides how the registers are decoded.
            bool someNegatives = false;
            if (locNumericLimits != null && locNumericLimits.Length != 0)
                foreach (double value in locNumericLimits)
                {
                    if (value < 0)
                    {
                        someNegatives = true;
                        break;
                    }
                }
            double deviceValue = ModBusProtocol.fromRegs(registers, ref offset, numberOfModbusRegisters, someNegatives, Mswf);
            // Da DeviceValue a PCValue
            long dv = (long)deviceValue;
            double pcValue = getPCNumericValue(dv);

            // A value outside the list is reported but still stored, after assignValue snaps it
            // onto the list.
            if (!checkLimits(ref pcValue, false))
            {
                if (errorMessages != null)
                {
                    string message = null;
                    if (languages != null)
                    {
                        message = languages.getMessage("MessageRead", "WrongValue");
                        message = message.Replace("%2", codeName);
                        message = message.Replace("%1", formatNumeric(pcValue));
                    }
                    if (message != null)
                        errorMessages.Add(message);
                }
            }
            setDeviceValue(assignValue(pcValue), charSets);
        }
        void IConvertReadWrite.toDevice(List<ushort> registers, ref int offset, bool Mswf, CustomCharSets charSets, ErrorUtil errorMessages, Languages languages)
        {
            // Appends this parameter's register count of zeros before any check, so a closed
            // object still adds its share of registers.
            for (int i = 0; i < numberOfModbusRegisters; i++)
                registers.Add(0);
            if (locClosing)
            {
                Logger.LogError("NumericParameter already closed");
                return;
            }
            double value = 0;
            // If the text fails to parse, value stays 0 and is written as 0.
            parseNumeric(editValue, out value);

            // PcValue To DeviceValue
            ModBusProtocol.toRegs(getDeviceNumericValue(value), registers, ref offset, numberOfModbusRegisters, Mswf);
        }
    }
}
