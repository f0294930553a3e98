/*
 * Describes one board type read from a single .brd file. Its name comes from the file name, and
 * its category and list of software codes come from the CONFIG section; a file whose required
 * program level exceeds the running assembly's version is rejected. Each software code carries its
 * own product codes and bit mask, and the device is the list of those codes in the order they
 * appear. Lookups go from a firmware code to its entry, or from a product code back to its
 * firmware code. close clears the list and names, after which the getters log and return defaults.
 */
using System;
using System.IO;
using BoardPrg4.GenericBiz;
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using System.Reflection;

namespace BoardPrg4.Biz
{
    public class Device : List<SofwareCode>
    {
        // --------------------------------------------
        // var

        private string locName;
        /// <summary>
        /// Path exactly as passed to fromBrdFile.
        /// </summary>
        private string locFileName;
        /// <summary>
        /// Stays OTHER unless a valid Category key is read.
        /// </summary>
        private DeviceCategories locCategory;
        private bool locClosing = false;

        // --------------------------------------------
        // const

        private const string SECT_CONFIG = "CONFIG";
        /// <summary>
        /// Keys recognized only inside [CONFIG]. SWCode_ and SWDescr_ are prefixes followed by a
        /// 1-based number.
        /// </summary>
        private const string KEY_MIN_PC_LEV = "RequiresBoardPrgLevel";
        private const string KEY_CAT = "Category";
        private const string KEY_SW_CODE = "SWCode_";
        private const string KEY_SW_DESCR = "SWDescr_";

        private const string ERR_OBJECT_CLOSED  = "'Device' object already closed";
        /// <summary>
        /// '%1' in these templates is replaced with the field or item name before logging.
        /// </summary>
        private const string ERR_FIELD_NULL     = "'%1' field is null";
        private const string ERR_INDEX_OUT_OF_RANGE = "'%1' field out of range";
        private const string ERR_NOT_FOUND      = "item '%1' not found";

        // -------------------------------------------
        public Device()
        {
            locClosing  = false;
            locName     = "";
            locFileName = "";
            locCategory = DeviceCategories.OTHER;
        }

        // -------------------------------------------
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            // The codes are removed from the list but not closed, so SofwareCode objects held
            // elsewhere keep their data.
            this.Clear();
            locName = null;
            locFileName = null;
        }

        // -------------------------------------------
        public string name
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locName;
            }
        }

        // -------------------------------------------
        public string fileName
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locFileName;
            }
        }

        // -------------------------------------------
        public DeviceCategories category
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return DeviceCategories.OTHER;
                }
                return locCategory;
            }
        }

        // -------------------------------------------
        public SofwareCode this[string code]
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if (code == null)
                {
                    Logger.LogError(ERR_FIELD_NULL.Replace("%1", "code"));
                    return null;
                }
                // Linear, case-sensitive match. Codes are stored upper-cased by
                // SofwareCode.fromBrdFile, so a lower-case argument finds nothing and logs not
                // found.
                foreach (SofwareCode item in this)
                {
                    if (item.code.Equals(code))
                        return item;
                }
                Logger.LogError(ERR_NOT_FOUND.Replace("%1", "Code -> " + code.ToString()));
                return null;
            }
        }

        // -------------------------------------------
        public static Device fromBrdFile(string filename, ErrorUtil errorMessages, Languages languages)
        {
            // File-level failures below return null. A bad line inside CONFIG only skips that
            // line, and the device is still returned.
            Device obj = new Device();
            obj.locFileName = filename;

            if (filename == null)
            {
                if (languages != null && errorMessages != null)
                    errorMessages.Add(languages.getMessage("MessageBrd", "ErrorIn").Replace("%1", "").Replace("%2", "").Replace("%3", languages.getMessage("MessageBrd", "ErrorReading")));
                return null;
            }

            string[] lines = null;
            try
            {
                // Any read failure leaves lines null and is reported below as a reading error
                // rather than thrown.
                lines = File.ReadAllLines(filename);
            }
            catch (Exception) { }

            if (lines == null)
            {
                if (languages != null && errorMessages != null)
                    errorMessages.Add(languages.getMessage("MessageBrd", "ErrorIn").Replace("%1", filename).Replace("%2", "").Replace("%3", languages.getMessage("MessageBrd", "ErrorReading")));
                return null;
            }
            // For example, 'ABC.brd' gives the device name 'ABC', which Devices uses for its
            // case-insensitive name lookup.
            obj.locName = Path.GetFileNameWithoutExtension(filename);
            obj.locCategory = DeviceCategories.OTHER;
            string currentSection = "";
            // Only the first [CONFIG] section is read. Lines before it are ignored, and the next
            // section header after it ends the loop.
            foreach (string relLine in lines)
            {
                // Lines are trimmed first, so indented blanks, ';' comments and headers are still
                // recognized.
                string line = relLine.Trim();
                if (line.Equals(""))
                    continue;
                else if (line.IndexOf(';') == 0)
                    continue;
                else if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (currentSection.Equals(SECT_CONFIG))
                        break;
                    currentSection = line.Substring(1, line.Length - 2);
                }
                else if (currentSection.Equals(SECT_CONFIG))
                {
                    string errMsg="";
                    // The same message is used for every rejected line, naming the raw line and
                    // the file.
                    if (languages != null)
                        errMsg = languages.getMessage("MessageBrd", "WrongLine").Replace("%1", relLine).Replace("%2", filename);
                    string[] spl = line.splitOnFirstEqual();
                    // A line that does not split into a key and a value is reported and skipped.
                    if (spl.Length < 2)
                    {
                        if (errorMessages != null)
                            errorMessages.Add(errMsg);
                        continue;
                    }
                    string key = spl[0].Trim();
                    string val = spl[1].Trim();

                    // RequiresBoardPrgLevel
                    if (key.Equals(KEY_MIN_PC_LEV))
                    {
                        int iMinLevel;
                        if (!int.TryParse(val, out iMinLevel))
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }

                        // The running level is Major*100+Minor of the executing assembly; version
                        // 4.2 gives 402. A file requiring 403 makes the whole device null with no
                        // message, so Devices leaves it out.
                        Version version = Assembly.GetExecutingAssembly().GetName().Version;
                        int iLevel = version.Major * 100 + version.Minor;
                        if (iLevel < iMinLevel)
                            return null;        // No errorMessages nemmeno
                    }

                    // Category
                    else if (key.Equals(KEY_CAT))
                    {
                        int iCategory;
                        if (!int.TryParse(val, out iCategory))
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }

                        try
                        {
                            obj.locCategory = (DeviceCategories)iCategory;
                        }
                        catch (Exception)
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }
                    }

                    // SWCode_n = ...
                    else if (key.StartsWith(KEY_SW_CODE))
                    {
                        int iIndex;
                        // The number after the prefix becomes the code's bit position; for
                        // example, SWCode_3 gives mask 4.
                        if (!int.TryParse(key.Substring(KEY_SW_CODE.Length), out iIndex))
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }

                        // Returns null when the value has no comma or repeats a product code, and
                        // the line is then reported and skipped.
                        SofwareCode newCode = SofwareCode.fromBrdFile(iIndex, val);
                        if (newCode == null)
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }

                        // Codes keep file order, which the SWDescr_ indexes rely on.
                        obj.Add(newCode);
                    }

                    // SWDescr_n = ...
                    else if (key.StartsWith(KEY_SW_DESCR))
                    {
                        int iIndex;
                        if (!int.TryParse(key.Substring(KEY_SW_DESCR.Length), out iIndex))
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }

                        // SWDescr_n is 1-based and indexes codes in the order they were added, not
                        // by their SWCode_ number. For example, after a single SWCode_5 line,
                        // SWDescr_1 describes that code, while a SWDescr_ line placed before any
                        // valid SWCode_ line is rejected.
                        iIndex--;
                        if (iIndex < 0 || iIndex >= obj.Count)
                        {
                            if (errorMessages != null)
                                errorMessages.Add(errMsg);
                            continue;
                        }

                        obj[iIndex].description = val;
                    }
                }
            }
            return obj;
        }

        // -------------------------------------------
        public string getFirmwareCodeByProductCode(string productCode)
        {
            // Exact, case-sensitive comparison against each stored product code. The first
            // software code that lists it wins, and null means no match.
            foreach (SofwareCode item in this)
            {
                foreach (string val in item)
                {
                    if (val.Equals(productCode))
                        return item.code;
                }
            }
            return null;
        }

        // -------------------------------------------
        public override string ToString()
        {
            // When closed, the error text itself is returned instead of a name.
            if (locClosing)
            {
                string ret = ERR_OBJECT_CLOSED;
                Logger.LogError(ret);
                return ret;
            }
            return locName;
        }
    }
}
