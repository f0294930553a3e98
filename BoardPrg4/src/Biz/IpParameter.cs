using System;
using System.Net;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    using RegisterArray = List<UInt16>;


    public class IpParameter : Parameter, IFilePar, IConvertReadWrite
    {
        //
        // IpParameter constant members
        //

        public static IPAddress MIN_ADDR        = new IPAddress(new byte[] {0,0,0,0});
        public static IPAddress MAX_ADDR        = new IPAddress (new byte[] {255,255,255,255});
        public static Int64     MIN_ADDR_LONG   = IpUtil.toLong(MIN_ADDR);
        public static Int64     MAX_ADDR_LONG   = IpUtil.toLong(MAX_ADDR);


        //
        // IpParameter private attributes
        //

        private bool                   locAborting;
        private TextBox                locTextBox;
        private Form                   locParentForm;
        private IGridEditingRefresh    locEditCallBack;
        private IGridEditingRefresh    locAbortCallBack;

        //
        // IpParameter private methods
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
        // The validation depends on the parameter: in case of a Long parameter with "force"
        // set then the value is changed and forced with the minimum or maximum value (when 
        // value is below or above the limits, respectively).
        // The function returns true in case no limit is exceeded.
        //
        private  bool checkLimits(ref IPAddress value, bool force)
        {
            if (value == null)
            {
                Logger.LogError("value is null");
                return force;
            }
            if (IpUtil.toLong(value) < MIN_ADDR_LONG)
            {
                if (force)
                {
                    value = MIN_ADDR;
                }
                else
                {
                    return false;
                }
            }
            if (IpUtil.toLong(value) > MAX_ADDR_LONG)
            {
                if (force)
                {
                    value = MAX_ADDR;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }



        //  This method converts a value in a string format that may be PC
        //  or user friendly, this method depends on the parameter class,
        //  for example in case of a combo box the string is the value
        //  displayed in the combo box.
        //  The method checks the "value" accordingly to the min and max values of the 
        //  parameter.
        //
        private  string assignValue(IPAddress value)
        {
            checkLimits(ref value, true);
            return toString(value);
        }



        //  This method converts a string, that is either PC  or user friendly,
        //  in an IP address.
        //
        private  bool fromString(String value, out IPAddress parsedValue)
        {
            if (value == null)
            {
                value = "";
            }
            parsedValue = new IPAddress(new byte[] {192,168,1,1});
            if (!IpUtil.TryParse(value, out parsedValue))
            {
                return false;
            }
            return true;
        }





        //  This method converts the given value intop a user friendly string.
        //  The generation depends on the parameter class.
        //
        private  String toString(IPAddress value)
        {
            return IpUtil.Format(value);
        }



        //  This method converts a device valur in a external Pc value
        //  accordingly to the parameter class.
        //
        private IPAddress fromDevice(Int64 deviceValue)
        {
            byte[] buffer = new byte[4];
            for (int i = 3; i >= 0; i--)
            {
                buffer[i] = (byte)(deviceValue & 0xFF);
                deviceValue >>= 8;
            }
            return new IPAddress(buffer);
        }



        //  This method converts the external Pc value in a device value
        //  accordingly to the parameter class.
        //
        protected Int64 toDevice(IPAddress pcValue)
        {
            Int64 deviceValue = 0;
            if (pcValue == null )
            {
                Logger.LogError("pcValue is null");
            }
            else
            {
                byte [] buffer = pcValue.GetAddressBytes();
                for (int i = 3; i >= 0 ; i--)
                {
                    deviceValue <<= 8;
                    deviceValue |= buffer[3 - i];
                }
            }
            return deviceValue;
        }



        //
        // IpParameter public methods and overridden
        //

        // This method assign the given value to the parameter using a Pc string
        // form, that is equal to the value if the program windows.
        //
        public  override String assignValue(String value, CustomCharSets charSets)
        {
            IPAddress resultValue;
            if (fromString(value, out resultValue))
            {
                return assignValue(resultValue);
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
            if (!fromString(editValue, out IPAddress analyzed))
            {
                return false;
            }
            return IpUtil.toLong(analyzed) == MIN_ADDR_LONG;
        }



        //  This method is used for source and destination pne values
        //  to set the min and max limits.
        //
        public  override bool setLimits(String limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            return true;
        }



        //  This method convert the current edit value to its internal representation.
        //  NOTE: the method convert the ons displayed in the program window, 
        //  may that represent a bit configuration or an enumerative for example.
        //
        public override double getValue()
        {
            fromString(locEditValue, out IPAddress analyzed);
            return toDevice(analyzed);
        }




        //  Sets the parameter to its minimum value.
        //
        public override void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            setEditValue(toString(MIN_ADDR), devConf.charSets);
        }



        //  Sets the parameter to its maximum value.
        //
        public override void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }
            setEditValue(toString(MAX_ADDR), devConf.charSets);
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
            double min = MIN_ADDR_LONG;
            double max = MAX_ADDR_LONG;
            IPAddress analyzed = IpUtil.fromLong((long)NumberUtil.random(min, max));
            checkLimits(ref analyzed, true);
            setEditValue(toString(analyzed), devConf.charSets);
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
            Languages languages, 
            Form parentForm, 
            Rectangle editArea, 
            KeyEventArgs e, 
            CustomCharSets charSets, 
            IGridEditingRefresh startCallback,
            IGridEditingRefresh  editCallBack,
            IGridEditingRefresh  abortCallBack
        )
        {
            locAborting = false;
            locParentForm = parentForm;
            locEditCallBack = editCallBack;
            locAbortCallBack = abortCallBack;
            if (locParentForm == null)
            {
                Logger.LogError("locParentForm is null");
            }
            String  charToSend = null;
            if (e != null)
            {
                if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.F2))
                {
                    charToSend = "";
                }
                if (e.KeyCode >= Keys.NumPad0 &&  e.KeyCode <= Keys.NumPad9)
                {
                    int key = (int)e.KeyCode;
                    key -= (int)Keys.NumPad0;
                    charToSend = key.ToString();
                }
                if (e.KeyCode >= Keys.D0 &&  e.KeyCode <= Keys.D9)
                {
                    int key = (int)e.KeyCode;
                    key -= (int)Keys.D0;
                    charToSend = key.ToString();
                }
                if (charToSend == null)
                {
                    return;
                }
            }
            locTextBox                              = new TextBox();
            locTextBox.Visible = false;
            if (locParentForm != null)
            {
                locParentForm.Controls.Add(locTextBox);
            }
            locTextBox.BringToFront();
            locTextBox.Location                     = editArea.Location;
            locTextBox.Size                         = editArea.Size;
            locTextBox.Text                         = this.editValue;
            locTextBox.SelectAll();
            locTextBox.BackColor                    = Color.LightGreen;
            locTextBox.Visible                      = true;
            locTextBox.Focus();

            locTextBox.KeyDown                      += KeyDown;
            locTextBox.Validating                   += Validating;
            if (charToSend != null)
            {
                if (!charToSend.Equals(""))
                {
                    SendKeys.Send(charToSend);
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            if (startCallback != null)
            {
                startCallback(this);
            }
        }


        // This method is called when the edit process is closed or
        // when the edit process is open (in this ase the Aborting flag
        // is tested).
        //
        private void stopEdit(int mask)
        {
            if ((mask & 0x01) != 0)
            {
                locTextBox.Validating       -= Validating;
                locTextBox.KeyDown          -= KeyDown;
                if (locParentForm != null)
                {
                    locParentForm.Controls.Remove(locTextBox);
                }
                locTextBox.Dispose();
                locTextBox                  = null;
            }
            if ((mask & 0x02) != 0)
            {
                locParentForm               = null;
                locEditCallBack             = null;
                locAbortCallBack            = null;
            }
        }

        
        // This method handles key events generated by the edit panel
        //
        private void KeyDown(Object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    locAborting                 = true;
                    locTextBox.Text             = editValue;
                    locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled                   = true;
                    e.SuppressKeyPress          = true;
                    break;
                case Keys.Enter:
                    locAborting                 = false;
                    locTextBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled                   = true;
                    e.SuppressKeyPress          = true;
                    break;
            }
        }



        // This method handles the event generated when the edit panel lost the focus
        //
        private void Validating(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!fromString(locTextBox.Text, out IPAddress analyzed))
            {
                 e.Cancel = true;
                 locTextBox.BackColor = Color.Red;
                locTextBox.SelectAll();
                return;
             }
            if (!checkLimits(ref analyzed, false))
            {
                e.Cancel = true;
                locTextBox.BackColor = Color.Red;
                locTextBox.SelectAll();
                return;
            }
            if (!locAborting)
            {
                setEditValue(toString(analyzed), null);
                if (locEditCallBack != null)
                {
                    locEditCallBack(this);
                }
            }
            else if (locAbortCallBack != null)
            {
                locAbortCallBack(this);
            }
            stopEdit(0x01 | 0x02);
        }


        //
        //  IFilePar overridden methods
        //


        // This method copies a value that hs been previously stored in a PAR file
        //
        void IFilePar.fromParFile(String stringValue, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            IPAddress parsedValue;
            bool wrongValue = false;

            if (!fromString(stringValue, out parsedValue))
            {
                wrongValue = true;
            }
            else if (!checkLimits(ref parsedValue, false))
            {
                wrongValue = true;
            }
            if (wrongValue && errorMessages != null)
            {
                String errorMessage = null;
                if (languages != null)
                {
                    errorMessage = languages.getMessage("MessagePar", "WrongValue");
                    errorMessage = errorMessage.Replace("%1", stringValue);
                    errorMessage = errorMessage.Replace("%2", this.codeName);
                }
                if (errorMessage != null)
                {
                    errorMessages.Add(errorMessage);
                }
                return;
            }
            setEditValue(assignValue(parsedValue), charSets);
        }



        // This method extracts the value of the parameter and creates a row in the config file. The method is invoked when
        // the configuration is saved. The external format is a string 
        //
        String IFilePar.toParFile()
        {
            return editValue;
        }


        //
        //  IConvertReadWrite overridden methods
        //


        // This method copies one o more registers in a class field
        // This method is invoked when the parameter values are read from an
        // external device.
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

            Double tmp = ModBusProtocol.fromRegs(registers, ref offset, numberOfModbusRegisters, false, Mswf);
            IPAddress analyzed = fromDevice((Int64)tmp);
            if (!checkLimits(ref analyzed, false)
             && errorMessages != null)
            {
                String errorMessage = null;
                if (languages != null)
                {
                    errorMessage = languages.getMessage("MessageRead", "WrongValue");
                    errorMessage = errorMessage.Replace("%2", this.codeName);
                    errorMessage = errorMessage.Replace("%1", toString(analyzed));
                }
                if (errorMessage != null)
                {
                    errorMessages.Add(errorMessage);
                }
            }
            setDeviceValue(assignValue(analyzed), charSets);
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
            IPAddress analyzed = new IPAddress(0);
            fromString(editValue, out analyzed);
            ModBusProtocol.toRegs(toDevice(analyzed), registers, ref offset, numberOfModbusRegisters, Mswf);
        }
    }
}
