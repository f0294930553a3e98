/*
 * Builds the analog-input alternative functions listed in the AI_HW_FUNCTIONS section of a BRD
 * file and keeps their descriptions in the current language. AI_HardwareFunctions.fromBrdFile
 * walks the section and calls AI_HardwareFunction.fromBrdFile for each key. That method reads the
 * entry, stores the trimmed key as code name and takes the measurement unit from the first
 * comma-separated field. It fetches the localized description through the Ilocalized handler,
 * which the list also uses to forward language changes to each item. Both classes share a
 * close-once pattern: after close, accessors log ERR_OBJECT_CLOSED and return an empty or default
 * value.
 */
using System;
using System.Collections.Generic;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.Biz
{
    /// <summary>
    /// Represents an analog input alternative function supported by the device, as defined in BRD file.
    /// </summary>
    public class AI_HardwareFunction : Ilocalized
    {
        /// <summary>
        /// Set by close. Once true, the getters, ToString and the language handler log
        /// ERR_OBJECT_CLOSED and return early instead of reading the fields that close has nulled.
        /// </summary>
        private bool locClosing;
        private string locCodeName;
        private string locLocalizedDescription;
        private string locMeasurementUnit;
        private const string ERR_OBJECT_CLOSED = "'AI_HardwareFunction' object already closed";

        /// <summary>
        /// Fields start as empty strings rather than null, so reading them before fromBrdFile fills
        /// them gives "".
        /// </summary>
        public AI_HardwareFunction()
        {
            locClosing = false;
            locCodeName = "";
            locLocalizedDescription = "";
            locMeasurementUnit = "";
        }
        /// <summary>
        /// A second call only logs an error. The first call nulls the strings, which is why every
        /// getter must test locClosing before reading them.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locCodeName = null;
            locLocalizedDescription = null;
            locMeasurementUnit = null;
        }

        /// <summary>
        /// The BRD file codename.
        /// </summary>
        public string codeName
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCodeName;
            }
        }
        /// <summary>
        /// Current message.
        /// </summary>
        public string localizedDescription
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLocalizedDescription;
            }
        }
        /// <summary>
        /// The items measurement unit.
        /// </summary>
        public string measurementUnit
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locMeasurementUnit;
            }
        }



        /// <summary>
        /// Creates an AI_HardwareFunction object from the contents of a section read from a BRD file.
        /// </summary>
        /// <param name="key">Key of section in file.</param>
        /// <param name="brdFileManager">The BRD file.</param>
        /// <param name="languages">Languages object associated with file.</param>
        /// <param name="errorMessages">ErrorUtil to store the possible error(s).</param>
        /// <returns>The AI_HardwareFunction object or null if error.</returns>
        public static AI_HardwareFunction fromBrdFile(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            // Returns null on any failure. A null manager or key is only logged, while a bad value
            // is reported through errorMessages, which may itself be null.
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
            // Looks the key up in the AI_HW_FUNCTIONS section. A null result ends parsing, and
            // this method adds no error of its own.
            BrdFileEntry entry = brdFileManager.getEntry("AI_HW_FUNCTIONS", key, true, errorMessages, languages);
            if (entry == null)
            {
                return null;
            }
            string value = entry.value;
            string defaultError = "";
            // The "WrongKeyValue" text gets the key, the section name and the raw value
            // substituted for %1, %2 and %3. If formatting throws, the message stays empty and is
            // still added on later failures.
            try
            {
                defaultError =
                    brdFileManager.formatError(languages, entry.row, "WrongKeyValue")
                    .Replace("%1", entry.key).Replace("%2", "AI_HW_FUNCTIONS").Replace("%3", StringUtil.notNull(value));
            }
            catch (Exception) { }
            if (value == null)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            string[] parts = value.Split(',');
            if (parts.Length < 1)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            AI_HardwareFunction res = new AI_HardwareFunction();
            // The code name must be set before the language handler runs, because the description
            // is looked up by locCodeName.
            res.locCodeName = key.Trim();
            ((Ilocalized)res).onLanguageChange(brdFileManager, languages, errorMessages);
            // Only the first field is kept. For a value "mV,extra" the unit is "mV" and the rest
            // is ignored.
            res.locMeasurementUnit = parts[0].Trim();
            return res;
        }
        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
        }

        #region Implemented interface Ilocalized
        /// <summary>
        /// Replaces the description with the message stored under the code name for the given
        /// languages. It returns without change when the object is closed or either argument is
        /// null.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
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
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, true, errorMessages);
        }
        #endregion

    }


    public class AI_HardwareFunctions : List<AI_HardwareFunction>, Ilocalized
    {
        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'AI_HardwareFunctions' object already closed";

        public AI_HardwareFunctions()
        {
            locClosing = false;
        }
        /// <summary>
        /// Closes every item before clearing, so other holders of those items also see them as
        /// closed.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            foreach (AI_HardwareFunction i in this)
            {
                i.close();
            }
            Clear();
        }


        /// <summary>
        /// Creates this object with the contents of a given BRD file.
        /// </summary>
        /// <param name="brdFileManager">The BRD file.</param>
        /// <param name="errorMessages">To store the possible error(s).</param>
        /// <param name="languages">With the same language in which the BRD file was opened.</param>
        /// <returns>The AI_HardwareFunctions object or null if error.</returns>
        public static AI_HardwareFunctions fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            // Only a null manager yields null. A missing section gives an empty list, and entries
            // that fail to parse are skipped, leaving their errors in errorMessages.
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            AI_HardwareFunctions res = new AI_HardwareFunctions();
            BrdFileSection section = brdFileManager.getSection("AI_HW_FUNCTIONS", false, errorMessages, languages);
            if (section == null)
            {
                return res;
            }
            foreach (BrdFileEntry entry in section.Values)
            {
                AI_HardwareFunction aiHardwareFunction = AI_HardwareFunction.fromBrdFile(entry.key, brdFileManager, errorMessages, languages);
                if (aiHardwareFunction != null)
                {
                    res.Add(aiHardwareFunction);
                }
            }
            return res;
        }

        #region Implemented interface Ilocalized
        /// <summary>
        /// Forwards the change to each item, which refetches its own description by code name.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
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
            foreach (AI_HardwareFunction l in this)
            {
                ((Ilocalized)l).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        #endregion

    }

}
