/*
 * Holds a time-of-day setting limited to the range 00:00 to 23:59. It is shown as text formatted
 * by DateUtil and exchanged with the device as the decimal number hours × 100 + minutes.
 * assignValue clamps a time into range and formats it, and the file, device and edit paths all
 * pass values through it or through checkLimits. startEdit places a text box over a grid cell;
 * KeyDown and Validating then commit or abort the edit and remove the box through stopEdit, in the
 * same way as the other editable parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BoardPrg4.Biz.Utility;
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    public class TimeParameter : Parameter, IFilePar, IConvertReadWrite
    {
        /*********************************
         * FIELDS
         *********************************/
        public static TimeSpan MIN_TIME = new TimeSpan(0, 0, 0, 0, 0);
        /// <summary>
        /// The upper bound stops at minute precision. Neither bound depends on setLimits.
        /// </summary>
        public static TimeSpan MAX_TIME = new TimeSpan(0, 23, 59, 0, 0);

        TextBox locTextBox;
        /// <summary>
        /// Set by Escape in KeyDown and read by Validating to choose between committing the edit
        /// and calling the abort callback.
        /// </summary>
        bool locAborting;
        Form locParentForm;

        IGridEditingRefresh locEditCallBack;
        IGridEditingRefresh locAbortCallBack;

        /*********************************
        * METHODS
        *********************************/
        bool basicChecks()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// With force set, an out-of-range time is clamped to the nearer bound and the method
        /// returns true. Without force, it returns false and leaves the value unchanged.
        /// </summary>
        bool checkLimits(ref TimeSpan value, bool force)
        {
            if (value < MIN_TIME)
            {
                if (force)
                    value = MIN_TIME;
                else
                    return (false);
            }
            if (value > MAX_TIME)
            {
                if (force)
                    value = MAX_TIME;
                else
                    return (false);
            }
            return (true);
        }
        string assignValue(TimeSpan value)
        {
            checkLimits(ref value, true);
            return (toString(value));
        }
        /// <summary>
        /// On failure parsedValue is set to one day, which is above MAX_TIME, so a non-force
        /// checkLimits rejects it.
        /// </summary>
        bool fromString(string value, out TimeSpan parsedValue)
        {
            if (value == null)
                value = "";
            parsedValue = new TimeSpan(1, 0, 0, 0);
            if (!DateUtil.TryParse(value, out parsedValue)) {
                parsedValue = new TimeSpan(1, 0, 0, 0);
                return(false);
            }
            return (true);
        }
        string toString(TimeSpan value)
        {
            return (DateUtil.Format(value)); 
        }
        /// <summary>
        /// Each hundred in the device value counts as one hour. For example, 1345 gives 13 h 45
        /// min, and 1275 gives 12 h 75 min, which TimeSpan normalizes to 13:15. A negative value
        /// never enters the loop and ends up below MIN_TIME.
        /// </summary>
        TimeSpan fromDevice(long deviceValue)
        {
            int h = 0;
            int m = (int)deviceValue;

            while (m >= 100)
            {
                m -= 100;
                h++;
            }
            TimeSpan value = new TimeSpan(0, h, m, 0);
            return (value);
        }
        /// <summary>
        /// Uses only the Hours and Minutes components, so 13:45 encodes as 1345. Days and seconds
        /// are dropped, so a one-day value encodes as 0.
        /// </summary>
        protected long toDevice(TimeSpan pcValue)
        {
            long value = 0;
            value = pcValue.Hours;
            value *= 100;
            value += pcValue.Minutes;

            return (value);
        }
        /*********************************
        * OVERRIDES
        *********************************/

        public override string assignValue(string value, CustomCharSets charSets)
        {
            TimeSpan numeric;
            if (fromString(value, out numeric))
                return (assignValue(numeric));
            return (value);
        }

        /// <summary>
        /// Compares the device encodings, so a time that differs from MIN_TIME only in seconds
        /// still counts as the minimum.
        /// </summary>
        public override bool isAtMinimumValue()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return (false);
            }
            long minDevValue;
            TimeSpan editTime;
            if (!fromString(editValue, out editTime))
                return (false);
            long devValue = toDevice(editTime);
            minDevValue = toDevice(MIN_TIME);
            return (devValue == minDevValue);
        }


        /*********************************
        * METHODS
        *********************************/

        public override bool setLimits(string limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            // Accepts any limits text and ignores it, because the range is fixed by MIN_TIME and
            // MAX_TIME.
            return (true);
        }

        /// <summary>
        /// The edit value is converted to total milliseconds. Text that fails to parse yields one
        /// day, which is 86,400,000.
        /// </summary>
        public override double getValue()
        {
            TimeSpan time = new TimeSpan();
            fromString(locEditValue, out time);

            return time.TotalMilliseconds;
        }

        public override void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
                return;
            setEditValue(toString(MIN_TIME), devConf.charSets);
        }

        public override void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
                return;
            setEditValue(toString(MAX_TIME), devConf.charSets);
        }
        public override void setToRandomValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
                return;
            // The random value is drawn in ticks between the bounds and then forced into range
            // before it is formatted.
            double minTime = MIN_TIME.Ticks;
            double maxTime = MAX_TIME.Ticks;

            double rand = NumberUtil.random(minTime, maxTime);


            TimeSpan tempValue = new TimeSpan((long)rand);
            checkLimits(ref tempValue, true);

            setEditValue(toString(tempValue), devConf.charSets);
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
            // Return and F2 start editing without forwarding a key. A numeric keypad key (96 to
            // 105) or a top-row digit (48 to 57) is forwarded as its digit, and any other key
            // leaves the grid alone. Unlike the list parameter, Alt+Down gets no special handling.
            string key = null;
            if (e != null)
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                    case Keys.F2:
                        key = "";
                        break;
                }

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

                if (key == null)
                    return;
            }

            // The box stays hidden until it is placed over the cell, and its text is fully
            // selected so that a forwarded digit replaces it.
            locTextBox = new TextBox();
            locTextBox.Visible = false;
            if (locParentForm != null)
                locParentForm.Controls.Add(locTextBox);
            locTextBox.BringToFront();

            locTextBox.Location = editArea.Location;
            locTextBox.Size = editArea.Size;

            locTextBox.Text = editValue;

            locTextBox.SelectAll();

            locTextBox.BackColor = Color.LightGreen;
            locTextBox.Visible = true;
            locTextBox.Focus();
            locTextBox.KeyDown += KeyDown;
            locTextBox.Validating += Validating;

            if (key != null)
            {
                if (!"".Equals(key))
                    SendKeys.Send(key);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            if (startCallback != null)
                startCallback(this);
        }

        /// <summary>
        /// Bit 1 removes and disposes the text box; bit 2 drops the form and callback references.
        /// </summary>
        void stopEdit(int mask)
        {
            if ((mask & 1) != 0)
            {
                locTextBox.Validating -= Validating;
                locTextBox.KeyDown -= KeyDown;
                if (locParentForm != null)
                    locParentForm.Controls.Remove(locTextBox);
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

        void KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    locAborting = false;
                    locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                // Restores the original text so that Validating passes, then moves focus. Because
                // locAborting is now true, Validating calls the abort callback and stores nothing.
                case Keys.Escape:
                    locAborting = true;
                    locTextBox.Text = editValue;
                    locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        void Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TimeSpan value;
            // Text that is unparsable or out of range cancels the focus change and turns the box
            // red, which keeps the user in the editor.
            if (!fromString(locTextBox.Text, out value))
            {
                e.Cancel = true;
                locTextBox.BackColor = Color.Red;
                locTextBox.SelectAll();
                return;
            }

            if (!checkLimits(ref value, false))
            {
                e.Cancel = true;
                locTextBox.BackColor = Color.Red;
                locTextBox.SelectAll();
                return;
            }
            if (!locAborting)
            {
                setEditValue(toString(value), null);
                if (locEditCallBack != null)
                    locEditCallBack(this);
            }
            else
            {
                if (locAbortCallBack != null)
                    locAbortCallBack(this);
            }
            stopEdit(1 | 2);
        }

        /*********************************
        * IFILEPAR
        *********************************/
        void IFilePar.fromParFile(string stringValue, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            TimeSpan timeValue;
            bool ok = false;
            // Here ok is set to true when the text fails to parse or is out of range. Such a value
            // is never stored, whether or not errorMessages is given.
            if (!fromString(stringValue, out timeValue))
                ok = true;
            else
            {
                if (!checkLimits(ref timeValue, false))
                    ok = true;
            }
            if (ok)
            {
                string message = null;
                if (languages != null)
                {
                    message = languages.getMessage("MessagePar", "WrongValue");
                    message = message.Replace("%1", stringValue);
                    message = message.Replace("%2", codeName);
                }
                if (message != null && errorMessages != null)
                    errorMessages.Add(message);
                return;
            }
            setEditValue(assignValue(timeValue), charSets);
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


            // The registers are always decoded with false as the sign flag.
            double deviceValue = ModBusProtocol.fromRegs(registers, ref offset, numberOfModbusRegisters, false, Mswf);
            // Da DeviceValue a PCValue
            TimeSpan timeValue = fromDevice((long)deviceValue);

            // An out-of-range device time is reported but still stored, after assignValue clamps
            // it.
            if (!checkLimits(ref timeValue, false))
            {
                if (errorMessages != null)
                {
                    string message = null;
                    if (languages != null)
                    {
                        message = languages.getMessage("MessageRead", "WrongValue");
                        message = message.Replace("%2", codeName);
                        message = message.Replace("%1", toString(timeValue));
                    }
                    if (message != null)
                        errorMessages.Add(message);
                }
            }
            setDeviceValue(assignValue(timeValue), charSets);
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
            // fromString overwrites this initial value. Text that fails to parse becomes one day,
            // which toDevice encodes as 0.
            TimeSpan timeValue = new TimeSpan( 0, 0, 0, 0, 0);
            fromString(editValue, out timeValue);

            // PcValue To DeviceValue
            ModBusProtocol.toRegs(toDevice(timeValue), registers, ref offset, numberOfModbusRegisters, Mswf);
        }

    }

}
