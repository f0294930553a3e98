/*
 * Treats a parameter value as an unsigned bit field of numHexDigits hex digits, four bits per
 * digit, held as fixed-width uppercase hex text without a prefix. Each bit gets a localized label
 * built from a text id base, and a nonzero bitsMask marks which bits are in use, the others being
 * labelled "-". Text from the parameter file, the device registers or the editor passes through
 * parseNumeric, then checkLimits, which clamps it to the all-ones value for the width, then
 * formatNumeric. Set, qualifying bits are also listed as extra lines by getNumberOfRequiredLines
 * and getRequiredLines, which must apply the same selection rule.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using BoardPrg4.GenericBiz;
using BoardPrg4.Properties;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.UI;

namespace BoardPrg4.Biz
{
    public class BitsParameter : GenericNumericParameter, IFilePar, IConvertReadWrite
    {
        /// <summary>
        /// Width of the value in hex digits; numBits, the label array size and the upper limit all
        /// derive from it.
        /// </summary>
        private int locNumHexDigits;
        private string locTextIdBase;
        private string[] locLocalizedTextualLimits;
        /// <summary>
        /// Zero means no mask, so every bit whose label isn't "-" qualifies; otherwise only bits
        /// set here are labelled and listed.
        /// </summary>
        private UInt64 locBitsMask;

        public BitsParameter(int numHexDigits)
        {
            locNumHexDigits = numHexDigits;
            locTextIdBase = null;
            // One label slot per bit, numHexDigits << 2, so 4 digits give 16 slots.
            locLocalizedTextualLimits = new string[locNumHexDigits << 2];
            locBitsMask = 0x0000000000000000UL;
        }

        override public void close()
        {
            // Label slots are released only on the first close; base.close() is called either way.
            if (!locClosing)
            {
                locTextIdBase = null;
                if (locLocalizedTextualLimits != null)
                {
                    for (int i = 0; i < locLocalizedTextualLimits.Length; ++i)
                    {
                        locLocalizedTextualLimits[i] = null;
                    }
                }
                locLocalizedTextualLimits = null;
            }
            base.close();
        }

        public int numHexDigits
        {
            get
            {
                // After close a fixed width of 2 is returned instead of the stored one.
                if (locClosing) { Logger.LogError("BitsParameter already closed"); return 2; }
                return locNumHexDigits;
            }
        }

        public int numBits
        {
            get
            {
                if (locClosing) { Logger.LogError("BitsParameter already closed"); return 1; }
                // The bit count is the label array length, that is numHexDigits * 4.
                return locLocalizedTextualLimits.Length;
            }
        }

        public string this[int index]
        {
            get
            {
                if (locClosing) { Logger.LogError("BitsParameter already closed"); return ""; }
                // Out-of-range indexes are logged and yield an empty label rather than throwing.
                if (index < 0) { Logger.LogError("index too low"); return ""; }
                if (index >= locLocalizedTextualLimits.Length) { Logger.LogError("index too low"); return ""; }
                return locLocalizedTextualLimits[index];
            }
        }

        public UInt64 bitsMask
        {
            get
            {
                if (locClosing) { Logger.LogError("BitsParameter already closed"); return 0x0000000000000000UL; }
                return locBitsMask;
            }
            set
            {
                if (locClosing) { Logger.LogError("BitsParameter already closed"); return; }
                locBitsMask = value;
            }
        }

        private bool basicChecks()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
            // Guards the min, max and random setters against a non-positive width.
            if (locNumHexDigits <= 0) { Logger.LogError("locNumHexDigits is 0 or lower"); return false; }
            return true;
        }

        public bool checkLimits(ref double value, bool force)
        {
            // With no usable width there is no range to check: the value is left untouched and the
            // result is simply force.
            if (locNumHexDigits <= 0) { return force; }
            // The value is rounded to getNumberOfDecimals() places and sent through the device
            // conversion and back, so the caller's value is replaced by that round-tripped number
            // even when the check later fails.
            double v = Math.Round(value, getNumberOfDecimals());
            UInt64 u = getDeviceUInt64Value(v);
            value = getPCUInt64Value(u);
            UInt64 uLimit = (UInt64)value;
            if (uLimit < 0)
            {
                if (force) { uLimit = 0; }
                else { return false; }
            }
            // The largest value is 2^(4*digits) - 1. With 2 digits uMax is 255, so 300 becomes 255
            // when force is set and fails otherwise.
            UInt64 uMax = (UInt64)Math.Pow(2, locNumHexDigits << 2);
            uMax--;
            if (uLimit > uMax)
            {
                if (force) { uLimit = uMax; value = uLimit; }
                else { return false; }
            }
            return true;
        }

        private string assignValue(double value)
        {
            // Forcing clamps instead of rejecting, so any parsed number becomes in-range text.
            checkLimits(ref value, true);
            return formatNumeric(value);
        }

        public bool getBit(int bitIndex, string value)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
            // Math.Pow(2, bitIndex) builds the single-bit mask. For value "0A" and bit 1 the mask
            // is 2, and 0x0A & 2 is nonzero, so the result is true. Empty text parses as 0, so
            // every bit reads false.
            UInt64 uBit = (UInt64)Math.Pow(2, bitIndex);
            double v;
            parseNumeric(value, out v);
            return ((UInt64)v & uBit) != 0;
        }

        public void setBit(int bitIndex, ref string value)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            UInt64 uBit = (UInt64)Math.Pow(2, bitIndex);
            double v;
            parseNumeric(value, out v);
            UInt64 u = (UInt64)v;
            // Setting bit 0 of "0A" gives 0x0B, which is formatted back at the parameter's width
            // as "0B".
            u |= uBit;
            value = formatNumeric(u);
        }

        public void resBit(int bitIndex, ref string value)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            UInt64 uBit = (UInt64)Math.Pow(2, bitIndex);
            double v;
            parseNumeric(value, out v);
            UInt64 u = (UInt64)v;
            // Clearing with the inverted mask keeps every other bit, so clearing bit 1 of "0B"
            // gives "09".
            u &= ~uBit;
            value = formatNumeric(u);
        }

        public string getDisplayValue(string hexValue, bool showBitsInHex)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
            if (showBitsInHex) { return hexValue; }
            // Without hex display the result is the comma-separated labels of the set bits,
            // trimmed.
            return getDisplayValueAsListOfOptions(hexValue).Trim();
        }

        private string getDisplayValueAsListOfOptions(string hexValue)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
            string sRes = "";
            double v;
            // Text that doesn't parse is treated as 0, which yields an empty list.
            if (!parseNumeric(hexValue, out v)) { v = 0; }
            UInt64 u = (UInt64)v;
            UInt64 uAux = 1;
            for (int i = 0; i < numBits; ++i)
            {
                // Bits with blank labels are skipped. With bits 0 and 2 set and labels "Low" and
                // "High", the result is "Low, High".
                if (((u & uAux) != 0) && this[i].Trim().Length > 0)
                {
                    if (sRes.Length != 0) { sRes += ", "; }
                    sRes += this[i];
                }
                uAux <<= 1;
            }
            return sRes;
        }

        override public bool parseNumeric(String value, out double parsedValue)
        {
            parsedValue = 0;
            if (value == null) { value = ""; }
            // Empty or null text counts as a valid 0.
            if (value.Length == 0) { return true; }
            // as we don't know length of masked FFFFFFFF or FFFFFFFFFFFFFFFF, if not exists add leading 0x
            if (!value.ToUpper().StartsWith("0X")) { value = "0x" + value; }
            // Because of the prefix, "10" parses as 16. The result is then rounded to a whole
            // number.
            if (!NumberUtil.TryParse(value, out parsedValue)) { return false; }
            parsedValue = Math.Round(parsedValue);
            return true;
        }
        
        override public String formatNumeric(double value)
        {
            // Uppercase hex padded with zeros to numHexDigits: 10 with 4 digits gives "000A".
            // Longer values are not truncated.
            return ((UInt64)value).ToString("X" + locNumHexDigits.ToString());
        }

        override public bool setLimits(String limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            // The base implementation receives limits by ref and may change it before it is used
            // as the label id base.
            if (!base.setLimits(ref limits, brdFileManager, languages)) { return false; }
            // No limits means no id base, and the existing labels are left as they are.
            if (limits == null)
            {
                locTextIdBase = null;
                return true;
            }
            locTextIdBase = (limits.Trim());
            // Labels are rebuilt at once so they match the new id base without waiting for a
            // language change.
            onLanguageChange(brdFileManager, languages, errorMessages);
            return true;
        }

        override public string assignValue(string value, CustomCharSets charSets)
        {
            double limit;
            if (parseNumeric(value, out limit))
            {
                return assignValue(limit);
            }
            // Unparseable input is returned unchanged, not cleared.
            return value;
        }

        public override bool isAtMinimumValue()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
            double v;
            // Only an edit value that parses to exactly 0 counts as minimum.
            return parseNumeric(editValue, out v) && v == 0;
        }

        override public int getNumberOfRequiredLines()
        {
            // One extra line is counted for each set bit that qualifies: with a mask the bit must
            // be in it, and without one its label must not be "-". Value "05" with no mask and
            // real labels adds 2.
            int res = base.getNumberOfRequiredLines();
            double v;
            parseNumeric(locEditValue, out v);
            UInt64 u = (UInt64)v;
            UInt64 uMask = 1;
            for (int i = 0; i < locLocalizedTextualLimits.Length; ++i)
            {
                bool bGo = false;
                if (locBitsMask != 0)
                {
                    if ((locBitsMask & uMask) != 0) { bGo = true; }
                }
                else if (!(locLocalizedTextualLimits[i].Equals("-"))) { bGo = true; }
                if (bGo && ((u & uMask) != 0))
                {
                    res++;
                }
                uMask <<= 1;
            }
            return res;
        }
        
        override public string[] getRequiredLines(int index)
        {
            string[] res = base.getRequiredLines(index);
            // Index 0 keeps the base lines. Index k picks the k-th qualifying set bit by counting
            // down, using the same rule as getNumberOfRequiredLines so both agree.
            if (index > 0)
            {
                double v;
                parseNumeric(locEditValue, out v);
                UInt64 u = (UInt64)v;
                UInt64 uMask = 1;
                for (int i = 0; i < locLocalizedTextualLimits.Length; ++i)
                {
                    bool bGo = false;
                    if (locBitsMask != 0)
                    {
                        if ((locBitsMask & uMask) != 0) { bGo = true; }
                    }
                    else if (!(locLocalizedTextualLimits[i].Equals("-"))) { bGo = true; }
                    if (bGo && ((u & uMask) != 0))
                    {
                        index--;
                        // Only the hit at zero is written, and index keeps falling afterwards so
                        // later bits change nothing. For value 0x05 and index 2, bit 0 brings
                        // index to 1 and bit 2 brings it to 0, giving "  02 - " plus bit 2's
                        // label.
                        if (index == 0)
                        {
                            // Slots 0 to 4 of the base array are overwritten. Only slot 3 carries
                            // text: the bit number as two digits and its label.
                            res[0] = "";
                            res[1] = "";
                            res[2] = "";
                            res[3] = "  " + (i.ToString("00")) + " - " + locLocalizedTextualLimits[i];
                            res[4] = "";
                        }
                    }
                    uMask <<= 1;
                }
            }
            return res;
        }

        override protected void onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            base.onLanguageChange(brdFileManager, languages, errorMessages);
            UInt64 uAux = 1;
            for (int i = 0; i < locLocalizedTextualLimits.Length; ++i)
            {
                // Bits outside a nonzero mask get the "-" placeholder instead of a message.
                bool bGo = true;
                if (locBitsMask != 0)
                {
                    if ((locBitsMask & uAux) == 0) { bGo = false; }
                }
                if (!bGo) { locLocalizedTextualLimits[i] = "-"; }
                else
                {
                    // Message ids are the base plus a 1-based three-digit number, so base "Alarms"
                    // gives "Alarms.001" for bit 0.
                    String id = (locTextIdBase + "." + ((i + 1).ToString("000")));
                    if (brdFileManager != null)
                    {
                        locLocalizedTextualLimits[i] = brdFileManager.getMessage(languages, id, false, errorMessages);
                    }
                    else
                    {
                        // Without a board file manager the raw id becomes the label.
                        locLocalizedTextualLimits[i] = id;
                    }
                }
                uAux <<= 1;
            }
        }

        override public void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks()) { return; }
            setEditValue(formatNumeric(0), devConf.charSets);
        }
        
        override public void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks()) { return; }
            // All bits set, so 2 digits give FF.
            setEditValue(formatNumeric(Math.Pow(2, locNumHexDigits << 2) - 1), devConf.charSets);
        }
        
        override public void setToRandomValue(DeviceConfiguration devConf)
        {
            if (!basicChecks()) { return; }
            double maxVal = 0;
            // The random draw is bounded by 0 and the all-ones value, then rounded and clamped so
            // formatting gets a whole, in-range number.
            double minVal = Math.Pow(2, locNumHexDigits << 2) - 1.0;
            double v = NumberUtil.random(maxVal, minVal);
            v = (UInt64)Math.Round(v);
            checkLimits(ref v, true);
            setEditValue(formatNumeric(v), devConf.charSets);
        }
        
        override public void startEdit(SpecificSettings settings, Languages languages, Form parentForm, Rectangle editArea, System.Windows.Forms.KeyEventArgs e, CustomCharSets charSets, IGridEditingRefresh startCallback, IGridEditingRefresh editCallBack, IGridEditingRefresh abortCallBack)
        {
            string sValNew = null;
            if (e != null)
            {
                // Return and F2 open the editor with an empty start text. A digit from the top row
                // or numpad, or a letter A to F, opens it with that key wrapped in braces, for
                // example "{7}" or "{C}".
                if ((e.KeyCode == System.Windows.Forms.Keys.Return) || (e.KeyCode == System.Windows.Forms.Keys.F2))
                {
                    sValNew = "";
                }
                if ((e.KeyCode >= Keys.NumPad0) && (e.KeyCode <= Keys.NumPad9))
                {
                    int num = (int)e.KeyCode;
                    num -= (int)Keys.NumPad0;
                    sValNew = "{" + num + "}";
                }
                if ((e.KeyCode >= Keys.D0) && (e.KeyCode <= Keys.D9))
                {
                    int num = (int)e.KeyCode;
                    num -= (int)Keys.D0;
                    sValNew = "{" + num + "}";
                }
                if ((e.KeyCode >= Keys.A) && (e.KeyCode <= Keys.F))
                {
                    int num = (int)e.KeyCode;
                    num -= (int)Keys.A;
                    char c = (char)('A' + num);
                    sValNew = "{" + c + "}";
                }
                // Any other key leaves the editor closed and the key unhandled. A handled key is
                // marked and suppressed so it isn't processed further.
                if (sValNew == null) { return; }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // startCallback runs before the dialog; afterwards either editCallBack or
            // abortCallBack runs, depending on what BitEditForm.execute returns. A null e opens
            // the editor with a null start text.
            if (startCallback != null) { startCallback(this); }
            if (BitEditForm.execute(parentForm, settings, languages, this, sValNew))
            {
                if (editCallBack != null) { editCallBack(null); }
            }
            else
            {
                if (abortCallBack != null) { abortCallBack(null); }
            }
        }

        void IFilePar.fromParFile(string stringValue, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            double limit;
            bool bError = false;
            // File values are checked strictly: a parse failure or an out-of-range value is an
            // error.
            if (!parseNumeric(stringValue, out limit))
            {
                bError = true;
            }
            else if (!checkLimits(ref limit, false))
            {
                bError = true;
            }
            // The report, with the text as %1 and codeName as %2, and the early return happen only
            // when an error list is given. Without one, the value is stored after forced clamping.
            if (bError && (errorMessages != null))
            {
                string sMsgError = null;
                if (languages != null)
                {
                    sMsgError = languages.getMessage("MessagePar", "WrongValue");
                    sMsgError = sMsgError.Replace("%1", stringValue);
                    sMsgError = sMsgError.Replace("%2", codeName);
                }
                if (sMsgError != null) { errorMessages.Add(sMsgError); }
                return;
            }
            setEditValue(assignValue(limit), charSets);
        }
        
        string IFilePar.toParFile()
        {
            return editValue;
        }

        void IConvertReadWrite.fromDevice(List<UInt16> registers, ref int offset, bool Mswf, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing) { Logger.LogError("NumericParameter already closed"); return; }
            // The base check runs first; if it fails, no registers are read here.
            if (!fromDevice(registers, offset, Mswf, errorMessages, languages))
            {
                return;
            }
            // Reads numberOfModbusRegisters registers starting at offset, which fromRegs receives
            // by ref, then maps the raw number to its PC value.
            double v = ModBusProtocol.fromRegs(registers, ref offset, numberOfModbusRegisters, false, Mswf);
            UInt64 u = (UInt64)v;
            v = getPCUInt64Value(u);
            // An out-of-range device value is reported but still stored, clamped to the width by
            // assignValue.
            if (!checkLimits(ref v, false))
            {
                if (errorMessages != null)
                {
                    string sMsgError = null;
                    if (languages != null)
                    {
                        sMsgError = languages.getMessage("MessageRead", "WrongValue");
                        sMsgError = sMsgError.Replace("%2", codeName);
                        sMsgError = sMsgError.Replace("%1", formatNumeric(v));
                    }
                    if (sMsgError != null) { errorMessages.Add(sMsgError); }
                }
            }
            setDeviceValue(assignValue(v), charSets);
        }

        void IConvertReadWrite.toDevice(List<UInt16> registers, ref int offset, bool Mswf, CustomCharSets charSets, ErrorUtil errorMessages, Languages languages)
        {
            // Placeholders are appended before the closed check, so the list grows by
            // numberOfModbusRegisters even for a closed object. toRegs then receives the edit
            // value in device form together with offset.
            for (int i = 0; i < numberOfModbusRegisters; ++i)
            {
                registers.Add(0);
            }
            if (locClosing) { Logger.LogError("NumericParameter already closed"); return; }
            double v = 0;
            parseNumeric(editValue, out v);
            ModBusProtocol.toRegs(getDeviceNumericValue(v), registers, ref offset, numberOfModbusRegisters, Mswf);
        }
    }
}
