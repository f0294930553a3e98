/*
 * Describes one software function read from the DO_SW_FUNCTIONS section of a brd file. It holds a
 * code name, a category, two flags saying whether it selects AND/OR logics and maps, and a
 * description in the current language. fromBrdFile looks up the entry by key, splits its comma
 * separated value and fills the fields; on a format problem it adds a message to the ErrorUtil and
 * returns null. The description is looked up by code name when the object is built and again on
 * each onLanguageChange call. After close the getters log an error and return empty or false
 * values.
 */
using System;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    // category, selectsAndOrLogics, selectsMaps

    public class DO_SoftwareFunction: Ilocalized
    {
        /// <summary>
        /// Set by close; afterwards the getters return "" or false and onLanguageChange does
        /// nothing.
        /// </summary>
        private bool locClosing;

        /// <summary>
        /// These fields are filled only by fromBrdFile and onLanguageChange, and the public
        /// properties are read-only.
        /// </summary>
        private string locCodeName;
        private string locLocalizedDescription;
        private string locCategory;
        private bool locSelectsAndOrLogics;
        private bool locSelectsMaps;

        private const string ERR_OBJECT_CLOSED = "'" + nameof(DO_SoftwareFunction) + "' object already closed";

        public DO_SoftwareFunction()
        {
            locClosing = false;

            locCodeName = "";
            locLocalizedDescription = "";
            locCategory = "";
            locSelectsAndOrLogics = false;
            locSelectsMaps = false;
        }

        public void close()
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locCodeName = null;
            locLocalizedDescription = null;
            locCategory = null;
        }

        public string codeName
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCodeName;
            }
        }

        public string localizedDescription
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLocalizedDescription;
            }
        }

        public string category
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCategory;
            }
        }

        public bool selectsAndOrLogics
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locSelectsAndOrLogics;
            }
        }

        public bool selectsMaps
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locSelectsMaps;
            }
        }


        /// <summary>
        /// Returns null without adding a message when the key has no entry in DO_SW_FUNCTIONS. It
        /// adds one message for a missing value, too few fields or a flag that fails to parse.
        /// </summary>
        public static DO_SoftwareFunction fromBrdFile(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, GenericBiz.Languages languages)
        {
            if (brdFileManager == null)
            {
                GenericBiz.Logger.LogError("brdFileManager is null");
                return null;
            }
            if (key == null)
            {
                GenericBiz.Logger.LogError("Key is null");
                return null;
            }

            // First check the DO_SW_FUNCTIONS.
            // If it's not there it's not our device object.
            BrdFileEntry entry = brdFileManager.getEntry("DO_SW_FUNCTIONS", key, true, errorMessages, languages);
            if (entry == null)
            {
                return null;
            }

            string brdFileValue = entry.value;
            string formatErrorMsg = "";

            // The message is built up front so every later failure can reuse it: %1, %2 and %3
            // take the key, the section name and the raw value. If building it throws, the message
            // stays empty and is still added on failure.
            try
            {
                formatErrorMsg = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").
                    Replace("%1", entry.key).
                    Replace("%2", "DO_SW_FUNCTIONS").
                    Replace("%3", StringUtil.notNull(brdFileValue));
            }
            catch (Exception) { }

            if (brdFileValue == null)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(formatErrorMsg);
                }
                return null;
            }

            string[] valueArr = brdFileValue.Split(',');

            // Only the first three fields are read and any extra ones are ignored. For example,
            // "Notes,1" gives two fields and is rejected, while "Notes,1,0,x" is accepted.
            if (valueArr.Length < 3)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(formatErrorMsg);
                }
                return null;
            }

            DO_SoftwareFunction retItem = new DO_SoftwareFunction();
            // The code name must be set before onLanguageChange runs, because it is the key used
            // to look up the description.
            retItem.locCodeName = key.Trim();
            ((Ilocalized)retItem).onLanguageChange(brdFileManager, languages, errorMessages);
            retItem.locCategory = valueArr[0].Trim();

            // On either parse failure the new object is dropped and null is returned, so a caller
            // never gets an item with a half-read flag.
            if (!NumberUtil.TryParse(valueArr[1].Trim(), out retItem.locSelectsAndOrLogics))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(formatErrorMsg);
                }
                return null;
            }

            if (!NumberUtil.TryParse(valueArr[2].Trim(), out retItem.locSelectsMaps))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(formatErrorMsg);
                }
                return null;
            }

            return retItem;
        }

        /// <summary>
        /// Returns the code name, not the localized description.
        /// </summary>
        public override string ToString()
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
        }

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, GenericBiz.Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (brdFileManager == null)
            {
                GenericBiz.Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                GenericBiz.Logger.LogError("No brdFileManager");
                return;
            }
            // Replaces the description with the message stored under the code name for the given
            // languages. The guards above leave the old description in place.
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, true, errorMessages);
        }

    }
} // namespace
