using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BoardPrg4.Biz
{
    using RegisterArray = List<UInt16>;

    public class TextParameter : Parameter, IFilePar, IConvertReadWrite
    {
        //
        // TextParameter private attributes
        //

        private int                     locMaxSize;
        private bool                    locAborting;
        private TextBox                 locTextBox;
        private Form                    locParentForm;
        private CustomCharSets          locCharSets;
        private IGridEditingRefresh     locEditCallBack;
        private IGridEditingRefresh     locAbortCallBack;

        //
        // TextParameter public methods
        //

        public TextParameter(int maxSize)
        {
            this.locMaxSize     = maxSize;
        }

        //
        // TextParameter private methods
        //


        // This method checks for those condition that must be verified before a method 
        // can be invoked.
        //
        private bool basicChecks()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }


        // This method verifies if "value" respect the lower and upper limits ot the parameter
        // The validation depends on the parameter
        //
        private  bool checkLimits(ref String value, bool force, CustomCharSets charSets)
        {
            if (value == null)
            {
                Logger.LogError("value is null");
                return force;
            }
            if (charSets != null)
            {
                String charSetValue = charSets.checkValidForPC(value);
                if (String.Compare(value, charSetValue) != 0)
                {
                    if (force)
                    {
                        value = charSetValue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            if (value.Length >= locMaxSize)
            {
                if (force)
                {
                    value = value.Substring(0, locMaxSize - 1);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        //  This method converts a string, that is either PC  or user friendly,
        //  in a trimmed string value.
        //
        private  bool fromString(String value, out String parsedValue)
        {
            if (value == null)
            {
                value = "";
            }
            parsedValue = value.Trim();
            return true;
        }



        //  This method converts the given value intop a user friendly string.
        //  The generation depends on the parameter class.
        //
        private  String toString(String value)
        {
            return value.Trim();
        }


        //
        // TextParameter public methods and overridden
        //


        // This method assign the given value to the parameter using a Pc string
        // form, that is equal to the value if the program windows.
        //
        public override String assignValue(String value, CustomCharSets charSets)
        {
            if (fromString(value, out String resultValue))
            {
                _ = checkLimits(ref resultValue, true, charSets);
                return toString(resultValue);
            }
            return value;
        }

        // This method checks if the value of the parameter is equal
        // to the minimum value.
        //
        // Used by BoardPrgU  in order to display the parameter value accordingly 
        // to the ShowMinValue feature.
        //
        public override bool isAtMinimumValue()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return editValue.Trim().Equals("");
        }



        //  This method is used for source and destination pne values
        //  to set the min and max limits.
        //
        public  override bool setLimits(string limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            return true;
        }



        //  This method convert the current edit value to its internal representation.
        //  NOTE: the method convert the ons displayed in the program window, 
        //  may that represent a bit configuration or an enumerative for example.
        //
        public override double getValue()
        {
            return editValue.GetHashCode();
        }


        //  Sets the parameter to its minimum value.
        //
        public override void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            setEditValue(toString(new String('0', locMaxSize - 1)), devConf.charSets);
        }



        //  Sets the parameter to its maximum value.
        //
        public override void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            setEditValue(toString(new String('z', locMaxSize - 1)), devConf.charSets);
        }



        //  Sets the parameter to a random value between its max and
        //  min values.
        //
        public override void setToRandomValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            setEditValue(toString(StringUtil.random(locMaxSize - 1)), devConf.charSets);
        }


        //
        // Entering the edit mode, the methods defined bwlow have to be invoked 
        // exactly in the following sequence:
        //      (1) startEdit
        //      (2) assignValue (if a value change was observed)
        //      (3) stopEdit
        //


        //  This method is invoked when the parameter starts its edit mode,
        //  it istanciates a Windows control and handle events generated by this control.
        //
        public override void startEdit(
            SpecificSettings settings,
            Languages        languages,
            Form             parentForm, 
            Rectangle        editArea, 
            KeyEventArgs     e, 
            CustomCharSets   charSets, 
            IGridEditingRefresh startCallback,
            IGridEditingRefresh editCallBack,
            IGridEditingRefresh abortCallBack
        )
        {
            this.locAborting = false;
            this.locParentForm = parentForm;
            this.locEditCallBack = editCallBack;
            this.locAbortCallBack = abortCallBack;
            this.locCharSets = charSets;
            if (this.locParentForm == null)
            {
                Logger.LogError("locParentForm is null");
            }
            if (this.locCharSets == null)
            {
                Logger.LogError("locCharSets is null");
            }
            String charToSend = null;
            if (e != null)
            {
                Keys key = e.KeyCode;
                if (key == Keys.Return || key == Keys.F2)
                {
                    charToSend = "";
                }
                if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
                {
                    int keyConverted = (int)e.KeyCode;
                    keyConverted -= (int)Keys.NumPad0;
                    charToSend = keyConverted.ToString();
                }
                if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                {
                    int keyConverted = (int)e.KeyCode;
                    keyConverted -= (int)Keys.D0;
                    charToSend = keyConverted.ToString();
                }
                if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
                {
                    int key1 = (int)e.KeyCode;
                    key1 -= (int)Keys.A;
                    char keyChar = (char)((int)'A' + key1);
                    charToSend = keyChar.ToString();
                }
                if (charToSend == null)
                {
                    return;
                }
            }
            this.locTextBox = new TextBox();
            this.locTextBox.Visible = false;
            if (this.locParentForm != null)
            {
                this.locParentForm.Controls.Add(this.locTextBox);
            }
            this.locTextBox.BringToFront();
            this.locTextBox.Location = editArea.Location;
            this.locTextBox.Size = editArea.Size;
            this.locTextBox.Text = this.editValue;
            this.locTextBox.SelectAll();
            this.locTextBox.BackColor = Color.LightGreen;
            this.locTextBox.Visible = true;
            this.locTextBox.Focus();

            this.locTextBox.KeyDown += this.KeyDown;
            this.locTextBox.Validating += this.Validating;
            if (charToSend != null)
            {
                if (!charToSend.Equals(""))
                {
                    SendKeys.Send(charToSend);
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            startCallback?.Invoke(this);
        }



        // This method is called when the edit process is closed or
        // when the edit process is open (in this ase the Aborting flag
        // is tested).
        //
        private void stopEdit(int mask)
        {
            if ((mask & 0x01) != 0)
            {
                this.locTextBox.Validating -= this.Validating;
                this.locTextBox.KeyDown -= this.KeyDown;
                if (this.locParentForm != null)
                {
                    this.locParentForm.Controls.Remove(this.locTextBox);
                }
                this.locTextBox.Dispose();
                this.locTextBox = null;
            }
            if ((mask & 0x02) != 0)
            {
                this.locParentForm = null;
                this.locEditCallBack = null;
                this.locAbortCallBack = null;
                this.locCharSets = null;
            }
        }


        // This method handles key events generated by the edit panel
        //
        private void KeyDown(Object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    this.locAborting = true;
                    this.locTextBox.Text = this.editValue;
                    _ = this.locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Enter:
                    this.locAborting = false;
                    _ = this.locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }



        // This method handles the event generated when the edit panel lost the focus
        //
        private void Validating(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.fromString(this.locTextBox.Text, out String analyzed))
            {
                e.Cancel = true;
                this.locTextBox.BackColor = Color.Red;
                this.locTextBox.SelectAll();
                return;
            }
            if (!this.checkLimits(ref analyzed, false, this.locCharSets))
            {
                e.Cancel = true;
                this.locTextBox.BackColor = Color.Red;
                this.locTextBox.SelectAll();
                return;
            }
            if (!this.locAborting)
            {
                this.setEditValue(this.toString(analyzed), null);
                this.locEditCallBack?.Invoke(this);
            }
            else
            {
                this.locAbortCallBack?.Invoke(this);
            }
            this.stopEdit(0x01 | 0x02);
        }





        //
        //  IFilePar overridden methods
        //


        // This method copies a value that hs been previously stored in a PAR file
        //
        void IFilePar.fromParFile(String stringValue, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            String parsedValue;
            bool wrongValue = false;

            if (!fromString(stringValue, out parsedValue))
            {
                wrongValue = true;
            }
            else if (!checkLimits(ref parsedValue, false, charSets))
            {
                wrongValue = true;
            }
            if (wrongValue && errorMessages != null)
            {
                String errorMessage = null;
                if (languages != null)
                {
                    errorMessage    = languages.getMessage("MessagePar", "WrongValue");
                    errorMessage    = errorMessage.Replace("%1", stringValue);
                    errorMessage    = errorMessage.Replace("%2", codeName);
                }
                if (errorMessage != null)
                {
                    errorMessages.Add(errorMessage);
                }
                return;
            }
            setEditValue(assignValue(parsedValue, charSets), charSets);
        }



        // This method extracts the value of the parameter and creates a row in the config file. 
        // The method is invoked when the configuration is saved. The external format is a string 
        //
        String IFilePar.toParFile()
        {
            return editValue;
        }


        //
        //  IConvertReadWrite overridden methods
        //


        // This method copies one o more registers in a class field
        // This method is invoked when the parameter values are read from an external device.
        //
        // registers = array of modbus registers
        // offset    = offset of the first byte of the first register to be copied
        // Mswf      = most significant byte as first
        //
        void IConvertReadWrite.fromDevice(RegisterArray registers, ref int offset, bool Mswf, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError("NumericParameter already closed");
                return;
            }
            if (!fromDevice(registers, offset, Mswf, errorMessages, languages))
            {
                return;
            }

            String tmp = ModBusProtocol.fromRegs(registers, ref offset, numberOfModbusRegisters, charSets, errorMessages, languages).Trim();
            String analyzed = tmp;
            if (!checkLimits(ref analyzed, false, charSets)
             && errorMessages != null)
            {
                String errorMessage = null;
                if (languages != null)
                {
                    errorMessage    = languages.getMessage("MessageRead", "WrongValue");
                    errorMessage    = errorMessage.Replace("%2", codeName);
                    errorMessage    = errorMessage.Replace("%1", toString(analyzed));
                }
                if (errorMessage != null)
                {
                    errorMessages.Add(errorMessage);
                }
            }
            setDeviceValue(assignValue(analyzed, charSets), charSets);
        }



        // This method copies one or more bytes from the class field into a modbus register
        // This method is invoked when the parameter values are sent to an external
        // device.
        //
        // registers = array of modbus registers
        // offset    = offset of the first byte of the first register to be copied
        // Mswf      = most significant byte as first
        //
        void IConvertReadWrite.toDevice(RegisterArray registers, ref int offset, bool Mswf, CustomCharSets charSets, ErrorUtil errorMessages, Languages languages)
        {
            // Normalize and assigns the array to the right size
            //
            for (int i = 0; i < numberOfModbusRegisters; i++)
            {
                registers.Add(0);
            }
            if (locClosing)
            {
                Logger.LogError("NumericParameter already closed");
                return;
            }
            string analyzed = "";
            fromString(editValue, out analyzed);

            ModBusProtocol.toRegs(analyzed, registers, ref offset, numberOfModbusRegisters, charSets, errorMessages, languages);
        }
    }
}
