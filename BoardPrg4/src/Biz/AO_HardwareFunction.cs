/*
 * Describes one analog-output hardware function read from a single key of the "AO_HW_FUNCTIONS"
 * section. It holds the code name, a measurement unit taken from the first comma-separated field
 * of the value, and a description looked up by code name in the current language. fromBrdFile is
 * the only place that fills the fields, and it calls onLanguageChange right after setting the code
 * name so the lookup has a key. close releases the strings once; afterwards the getters and
 * ToString log and return "".
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;

namespace BoardPrg4.Biz
{
    public class AO_HardwareFunction : Ilocalized
    {
        /// <summary>
        /// Once set by close, the getters return "" rather than the nulled fields.
        /// </summary>
        private bool locClosing;

        private string locCodeName;
        private string locLocalizedDescription;
        private string locMeasurementUnit;

        private const string ERR_OBJECT_CLOSED = "'AO_HardwareFunction' object already closed";



        public AO_HardwareFunction()
            : base()
        {
            this.locClosing = false;

            this.locCodeName = "";
            this.locLocalizedDescription = "";
            this.locMeasurementUnit = "";
        }
        public void close()
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_HardwareFunction.ERR_OBJECT_CLOSED);
                return;
            }

            this.locClosing = true;

            this.locCodeName = null;
            this.locLocalizedDescription = null;
            this.locMeasurementUnit = null;
        }



        public string codeName
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_HardwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locCodeName;
            }
        }
        public string localizedDescription
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_HardwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locLocalizedDescription;
            }
        }
        public string measurementUnit
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_HardwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locMeasurementUnit;
            }
        }



        /// <summary>
        /// Returns null when brdFileManager or key is null, when the entry is missing, or when its
        /// value is null. A null value also adds a message to errorMessages.
        /// </summary>
        public static AO_HardwareFunction fromBrdFile(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (key == null)
            {
                Logger.LogError("Key is null");
                return null;
            }

            BrdFileEntry entry = brdFileManager.getEntry("AO_HW_FUNCTIONS", key, true, errorMessages, languages);
            if (entry == null)
            {
                return null; // nothing to do
            }
            string value = entry.value;

            // The message is prepared once so every failure path can add the same text, with %1,
            // %2 and %3 filled by key, section name and value. If formatting throws, the exception
            // is swallowed and the message stays "".
            string error = "";
            try
            {
                error = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "AO_HW_FUNCTIONS").Replace("%3", StringUtil.notNull(value));
            }
            catch (Exception)
            {
            }

            if (value == null)
            {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }
            // Only the first field is used: a value of "mA,extra" gives the unit "mA", and the
            // rest is ignored.
            string[] vals = value.Split(new char[] { ',' });
            if (vals.Length < 1)
            {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            // measurementUnit
            AO_HardwareFunction ret = new AO_HardwareFunction();
            // The code name must be set before the language call, because onLanguageChange looks
            // up the description by it.
            ret.locCodeName = key.Trim();
            ((Ilocalized)ret).onLanguageChange(brdFileManager, languages, errorMessages);
            ret.locMeasurementUnit = vals[0].Trim();

            return ret;
        }
        /// <summary>
        /// Returns the code name, so lists of these show keys rather than descriptions.
        /// </summary>
        public override string ToString()
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_HardwareFunction.ERR_OBJECT_CLOSED);
                return "";
            }
            return this.locCodeName;
        }



        /// <summary>
        /// Replaces the description with the message keyed by the code name for the given
        /// languages; the measurement unit is not localized.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_HardwareFunction.ERR_OBJECT_CLOSED);
                return;
            }
            if (brdFileManager == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }

            this.locLocalizedDescription = brdFileManager.getMessage(languages, this.locCodeName, true, errorMessages);
        }
    }
}
